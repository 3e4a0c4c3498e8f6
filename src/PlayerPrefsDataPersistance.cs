/*
 * Stores integers in Unity PlayerPrefs under keys made of the prefix, an underscore and the id, so
 * prefix "save" with id 3 gives "save_3". Each SetData saves at once, and a missing key reads as
 * 0.
 */
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    public class PlayerPrefsDataPersistance : IDataPersistence
    {
        private string prefix;

        public PlayerPrefsDataPersistance(string prefix)
        {
            this.prefix = prefix;
        }

        private string IdToKey(int id)
        {
            return $"{prefix}_{id}";
        }

        void IDataPersistence.SetData(int id, int value)
        {
            PlayerPrefs.SetInt(IdToKey(id), value);
            PlayerPrefs.Save();
        }

        int IDataPersistence.GetData(int id)
        {
            return PlayerPrefs.GetInt(IdToKey(id), 0);
        }
    }
}
