/*
 * Answers feature visibility from a fixed set given at construction. Duplicate arguments collapse
 * into one entry, and with no arguments every feature is reported hidden.
 */
using System.Collections.Generic;
using Dalberex.Modules.Messaging.Enums;

namespace Dalberex.Modules.Messaging.ViewModels
{
    public sealed class ApplicationStateViewModel : IApplicationStateViewModel
    {
        /// <summary>
        /// Filled once in the constructor and never changed afterwards.
        /// </summary>
        private readonly HashSet<CustomizableFeatures> _visibleFeatures;

        public ApplicationStateViewModel(params CustomizableFeatures[] visibleFeatures)
        {
            _visibleFeatures = new HashSet<CustomizableFeatures>(visibleFeatures);
        }

        public bool IsFeatureVisible(CustomizableFeatures feature) => _visibleFeatures.Contains(feature);
    }
}
