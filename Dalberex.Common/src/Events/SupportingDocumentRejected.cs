/*
 * Payloadless Prism pub-sub event signalling a rejected supporting document.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Prism.Events;

namespace Dalberex.Common.Events
{
    public sealed class SupportingDocumentRejected : PubSubEvent { }
}
