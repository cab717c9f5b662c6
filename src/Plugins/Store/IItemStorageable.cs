/*
 * Lets an item turn itself into a JSON node and back.
 */
using SimpleJSON;

namespace Market
{
    public interface IItemStorageable
    {
        JSONNode Node();
        void Parse(JSONNode node);
    }
}
