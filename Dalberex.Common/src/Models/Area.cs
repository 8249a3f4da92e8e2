/*
 * Holds one area read from JSON, with its code and its Arabic and English names. Each setter
 * raises a change notification only when the value differs. Name chooses which name to show from
 * the current culture's text direction.
 */
using System;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Newtonsoft.Json;
using Prism.Ioc;
using Prism.Mvvm;

namespace Dalberex.Common.Models
{
    public sealed class Area : BindableBase
    {
        /// <summary>
        /// The culture manager is resolved from the Prism container only when Name is first read,
        /// so its registration must exist by then.
        /// </summary>
        readonly Lazy<ICultureManager> _cultureManager = new Lazy<ICultureManager>(() => ContainerLocator.Container.Resolve<ICultureManager>());

        #region -- Private helpers --
        [JsonIgnore]
        private bool IsRtl => _cultureManager.Value.CurrentCulture.TextInfo.IsRightToLeft;
        #endregion

        #region IPublic properties
        [JsonIgnore]
        private string _areaCode;
        [JsonProperty("area_code")]
        public string AreaCode
        {
            get { return _areaCode; }
            set { SetProperty(ref _areaCode, value); }
        }

        [JsonIgnore]
        private string _arAreaName;
        [JsonProperty("area_name_ar")]
        public string ArAreaName
        {
            get { return _arAreaName; }
            set { SetProperty(ref _arAreaName, value); }
        }

        [JsonIgnore]
        private string _enAreaName;
        [JsonProperty("area_name_en")]
        public string EnAreaName
        {
            get { return _enAreaName; }
            set { SetProperty(ref _enAreaName, value); }
        }

        [JsonIgnore]
        public string Name
        {
            get
            {
                // For example, en-US gives EnAreaName, while ar-SA, which is right-to-left, gives
                // ArAreaName.
                if (!IsRtl)
                {
                    return EnAreaName;
                }
                else
                {
                    return ArAreaName;
                }
            }
        }
        #endregion
    }
}
