/*
 * Holds one city read from JSON, with its code, its Arabic and English names and its Area entries.
 * Each setter raises a change notification only when the value differs. Name chooses between the
 * two city names by the current culture's text direction, as Area does for its own names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Newtonsoft.Json;
using Prism.Ioc;
using Prism.Mvvm;

namespace Dalberex.Common.Models
{
    public sealed class CityAreas : BindableBase
    {
        /// <summary>
        /// Resolved from the Prism container on the first read of Name, so ICultureManager must be
        /// registered by then.
        /// </summary>
        readonly Lazy<ICultureManager> _cultureManager = new Lazy<ICultureManager>(() => ContainerLocator.Container.Resolve<ICultureManager>());

        #region -- Private helpers --
        [JsonIgnore]
        private bool IsRtl => _cultureManager.Value.CurrentCulture.TextInfo.IsRightToLeft;
        #endregion

        #region IPublic properties
        [JsonIgnore]
        private string _cityCode;
        [JsonProperty("city_code")]
        public string CityCode
        {
            get { return _cityCode; }
            set { SetProperty(ref _cityCode, value); }
        }

        [JsonIgnore]
        private string _arCityName;
        [JsonProperty("city_name_ar")]
        public string ArCityName
        {
            get { return _arCityName; }
            set { SetProperty(ref _arCityName, value); }
        }

        [JsonIgnore]
        private string _enCityName;
        [JsonProperty("city_name_en")]
        public string EnCityName
        {
            get { return _enCityName; }
            set { SetProperty(ref _enCityName, value); }
        }

        [JsonIgnore]
        private List<Area> _areas = new List<Area>();
        [JsonProperty("areas")]
        public List<Area> Areas
        {
            get { return _areas; }
            set { SetProperty(ref _areas, value); }
        }

        [JsonIgnore]
        public string Name
        {
            get
            {
                // For example, ar-SA is right-to-left and yields ArCityName, while en-US yields
                // EnCityName.
                if(!IsRtl)
                {
                    return EnCityName;
                }
                else
                {
                    return ArCityName;
                }
            }
        }
        #endregion
    }
 }
