using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    /// <summary>
    /// The kind of event reported for an accident. The Description text is the name used for each
    /// value.
    /// </summary>
    public enum AccidentNature
    {
        /// <summary>
        /// Nature of accident was collision with object.
        /// </summary>
        [Description("Collision")]
        Collision,
        /// <summary>
        /// Nature of accident was windscreen damage.
        /// </summary>
        [Description("WindScreen")]
        WindScreen,
        /// <summary>
        /// Nature of accident was unknown.(used for theft)
        /// </summary>
        [Description("UnKnown")]
        UnKnown,
        /// <summary>
        /// Nature of accident was natural disaster.
        /// </summary>
        [Description("NaturalDisaster")]
        NaturalDisaster,
        /// <summary>
        /// Nature of accident was rolled over.
        /// </summary>
        [Description("OffRoad")]
        OffRoad,
        /// <summary>
        /// Nature of accident was flood.
        /// </summary>
        [Description("Flood")]
        Flood,
        /// <summary>
        /// Nature of accident was something else.
        /// </summary>
        [Description("Other")]
        Other
    }
}
