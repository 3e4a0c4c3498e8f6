using UnityEngine;

namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// Asset holding a game's colours; drawing refers to them by index.
    /// </summary>
    [CreateAssetMenu(fileName = "New Palette",
                     menuName = Constants.SCRIPTABLEOBJECT_LOCATION + "Palette")]
    public class Palette : ScriptableObject, IDrawData
    {
        public Color32[] colors;

        public int Length => this.colors.Length;

        public Color32 GetColor(int index)
        {
            return this.colors[index];
        }
    }
}
