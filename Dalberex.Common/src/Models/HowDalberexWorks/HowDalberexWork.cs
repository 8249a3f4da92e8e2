/*
 * Models for the how-it-works content, each holding a role and its list of topics.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models.HowDalberexWorks
{
    public class HowDalberexWork
    {
        public string Role { get; set; }
        public List<HowDalberexWorksTopic> Topics { get; set; }
    }

    // ReactiveObject is a data contract; JsonObject lets the lookup's JSON fill every property.
    [JsonObject]
    public class HowDalberexWorksTopic : ReactiveObject
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string VideoLink { get; set; }

        /// <summary>
        /// [Reactive] has Fody weave change notification into this setter, so the UI sees selection
        /// changes; the other properties raise no PropertyChanged when set.
        /// </summary>
        [Reactive]
        public bool IsSelected { get; set; }
    }
}
