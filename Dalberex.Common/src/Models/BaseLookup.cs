/*
 * Name and code pair set once by the constructor; the debugger displays it as code, then name.
 */
namespace Dalberex.Common.Models
{
    [System.Diagnostics.DebuggerDisplay("{Code}, {Name}")]
    public class BaseLookup
    {
        public string Name { get; private set; }
        public string Code { get; private set; }

        public BaseLookup(string name, string code)
        {
            this.Name = name;
            this.Code = code;
        }
    }
}
