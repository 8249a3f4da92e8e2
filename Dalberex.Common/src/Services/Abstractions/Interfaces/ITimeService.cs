using System;
using System.Threading.Tasks;

namespace Dalberex.Common.Services.Abstractions.Interfaces
{
    /// <summary>
    /// Two async time sources, plus a blocking NTP call that returns DateTime directly.
    /// </summary>
    public interface ITimeService
    {
        //World Clock API
        Task<DateTime> GetTimeFromWorldClock();

        //NTP Service (Async)
        Task<DateTime> GetTimeFromNtpAsync();

        //NTP Service
        DateTime GetTimeFromNtp();
    }
}
