// Stand-in for the Android head's push path (hub listener and push plugin): hands a received push's data to the app's messaging handler.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalberex.Common.Handlers.Abstractions.Interfaces;
using Newtonsoft.Json.Linq;
using Prism;
using Prism.Ioc;

namespace Dalberex.Host
{
    internal static class PushReceiver
    {
        public static Task Receive(PrismApplicationBase app, string json)
        {
            var data = JObject.Parse(json).Properties()
                .ToDictionary(p => p.Name, p => (object)(p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Newtonsoft.Json.Formatting.None)));
            HeadlessPlatform.Record($"Push.Received {(data.TryGetValue("type", out var type) ? type : null)}".TrimEnd());
            return app.Container.Resolve<IMessagingHandler>().HandleReceivedNotification(data);
        }
    }
}
