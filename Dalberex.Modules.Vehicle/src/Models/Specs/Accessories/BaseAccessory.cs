/*
 * Describes an accessory by code, name, image and type.
 */
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Enums;

namespace Dalberex.Modules.Vehicle.Models.Specs.Accessories
{
    public sealed class BaseAccessory
    {
        public string AccessoryCode { get; set; }

        public string Name { get; set; }

        public Image Image { get; set; }

        public AccessoryType Type { get; set; }

        public BaseAccessory()
        {
        }

        /// <summary>
        /// Sets only the code; name, image and type stay null or default until they are set
        /// elsewhere.
        /// </summary>
        public BaseAccessory(string accessoryCode)
        {
            AccessoryCode = accessoryCode;
        }
    }
}
