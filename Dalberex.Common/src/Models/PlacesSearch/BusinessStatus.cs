namespace Dalberex.Common.Models.PlacesSearch
{
    // Summary:
    //     Specifies the different operational states of a place.
    public enum BusinessStatus
    {
        //   Operational
        Operational = 0,
        //   Closed temporarily
        ClosedTemporarily = 1,
        //   Closed permanently
        ClosedPermanently = 2
    }
}
