/*
 * Exposes a count of colors and looks up a color by index.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    public interface IDrawData
    {
        int Length { get; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        Color32 GetColor(int index);
    }
}
