/*
 * Implemented by objects that apply deep-link data, given as string key-value pairs,
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalberex.Common.Enums;

namespace Dalberex.Common.Interfaces
{
    public interface IDeepLinkTarget
    {
        Task ApplyDeepLink(IDictionary<string, string> dictionary);
    }
}
