/*
 * Search input holding query text, a country and a result limit that defaults to 10.
 */
namespace Dalberex.Common.Services.Abstractions.Interfaces
{
    public class SearchQuery
    {
        public string Query { get; set; }
        public string Country { get; set; }
        public int Limit { get; set; } = 10;
    }
}
