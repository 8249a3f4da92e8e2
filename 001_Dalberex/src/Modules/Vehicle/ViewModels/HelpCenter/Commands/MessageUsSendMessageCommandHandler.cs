using System.Net.Mail;
using System.Net.Mime;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Validations;
using Dalberex.Common;
using Dalberex.Modules.Vehicle.ViewModels.HelpCenter;
using FFImageLoading;
using Microsoft.AppCenter.Analytics;
using Plugin.Media.Abstractions;

namespace Dalberex.Modules.Vehicle.ViewModels.HelpCenter.Commands
{
    /// <summary>
    /// Sends a help-centre message from the MessageUsPageViewModel context under the "Vehicle"
    /// module name.
    /// </summary>
    public class MessageUsSendMessageCommandHandler : BaseCommandHandler<MessageUsPageViewModel>
    {
        public MessageUsSendMessageCommandHandler(MessageUsPageViewModel context)
            : base("Vehicle", nameof(MessageUsSendMessageCommandHandler), context)
        {
        }

        /// <summary>
        /// Performs no work once validation passes.
        /// </summary>
        protected override async Task DoHandle()
        {
        }

        /// <summary>
        /// Validation depends solely on the Message field's own rules, so changing those rules
        /// changes whether the command runs.
        /// </summary>
        protected override bool DoValidate()
        {
            var validationResult = Context.Message.Validate();

            return validationResult;
        }
    }
}
