/*
 * Stores and reads integer values under numeric ids.
 */
namespace Meldator.NeoRetroBox
{
    public interface IDataPersistence
    {
        void SetData(int id, int value);
        int GetData(int id);
    }
}
