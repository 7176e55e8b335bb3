/*
 * Anything searchable supplies its text through GetText.
 */
namespace Lunar.Utils
{
    public interface ISearchable
    {
        string GetText();
    }
}
