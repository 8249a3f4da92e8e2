/*
 * Payloadless Prism pub-sub event signalling a verified driving licence document.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Prism.Events;

namespace Dalberex.Common.Events
{
    public sealed class DrivingLicenseDocumentVerified : PubSubEvent { }
}
