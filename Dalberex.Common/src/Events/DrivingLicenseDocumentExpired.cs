/*
 * Payloadless Prism pub-sub event signalling an expired driving licence document.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Prism.Events;

namespace Dalberex.Common.Events
{
    public sealed class DrivingLicenseDocumentExpired : PubSubEvent { }
}
