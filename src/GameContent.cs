/*
 * Holds a game's configuration as a Unity asset: screen size, frame rate, palette, fonts, sprites
 * and audio clips. GameData reads it during Initialize, and GameHandler reads FrameInterval on
 * every tick to pace updates.
 */
namespace Meldator.NeoRetroBox
{
    using System.Runtime.CompilerServices;
    using UnityEngine;

    [CreateAssetMenu(fileName = "New Game Content",
                     menuName = Constants.SCRIPTABLEOBJECT_LOCATION + "Game Content")]
    public class GameContent : ScriptableObject, IFontDataSource
    {
        public byte resolutionWidth = 128;
        public byte resolutionHeight = 128;
        public int frameRate = 30;
        public Palette palette;
        public FontDataObject[] fonts;
        public SpriteDataObject spriteDataObject;
        public AudioClipID[] sfxClips;
        public AudioClipID[] musicClips;
        
        [Header("Optimizations")]
        [Tooltip("Enable this if you can guarantee your text commands only use correctly formatted data. Reduces Garbage Allocation")]
        public bool skipTextFormatting;

        /// <summary>
        /// Seconds per game frame; a frameRate of 30 gives 1/30 ≈ 0.0333 s, which
        /// GameHandler.TickGame compares against the accumulated frame time.
        /// </summary>
        public float FrameInterval
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return 1f / this.frameRate; }
        }

        /// <summary>
        /// Interface for returning the FontData based on an object only having a reference to FontDataObject[] (data base container in GameContent)
        /// </summary>
        public FontData GetFontData(int fontId)
        {
            // fontId indexes the fonts array directly, so an id outside the array throws
            // IndexOutOfRangeException.
            return this.fonts[fontId].fontData;
        }

        /// <summary>
        /// GameData&lt;TGameCode&gt;.Initialize calls this first, before any game code is created,
        /// so each font has run its setup before the game code is constructed.
        /// </summary>
        public void SetupCachedValues()
        {
            foreach (FontDataObject fontObject in this.fonts)
            {
                fontObject.fontData.SetupCachedValues();
            }
        }

        /// <summary>
        /// Unity calls OnValidate when the asset changes in the editor; the fields are bytes, so
        /// 255 is already their hard ceiling.
        /// </summary>
        protected virtual void OnValidate()
        {
            // Clamps the resolution to at most MAX_RESOLUTION
            if (this.resolutionWidth > Constants.MAX_RESOLUTION) this.resolutionWidth = Constants.MAX_RESOLUTION;
            if (this.resolutionHeight > Constants.MAX_RESOLUTION) this.resolutionHeight = Constants.MAX_RESOLUTION;
        }
    }
}
