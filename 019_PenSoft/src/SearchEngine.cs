/*
 * Holds one search engine's display name and its URL template for the web search list.
 */
namespace PenSoft
{
    public class SearchEngine
    {
        public string SEName { get; set; }

        public string URL { get; set; }
    }

}
