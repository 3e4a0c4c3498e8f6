namespace Meldator.NeoRetroBox
{
    public static class Constants
    {
        public const string SCRIPTABLEOBJECT_LOCATION = "Meldator/NeoRetroBox/";

        // Size of each frame slot in the network serializer's ring
        public const ushort MAX_FRAMEBUFFER_BYTES = 4096;
        /// <summary>
        /// Must agree with the ring size in the serializer, which allocates this many frame
        /// buffers.
        /// </summary>
        public const int MAX_FRAMEBUFFER_SEND_COUNT = 6;

        /// <summary>
        /// Tile id 0 marks an empty map cell.
        /// </summary>
        public const byte NO_MAP_TILE = 0; // GID 0 is Non Existant Tile
        public const int SPRITE_DEFAULT_TILE_WIDTH = 1;
        public const int SPRITE_DEFAULT_TILE_HEIGHT = 1;
        public const bool SPRITE_DEFAULT_FLIP_X = false;
        public const bool SPRITE_DEFAULT_FLIP_Y = false;

        /// <summary>
        /// Kept below 256 because text length is serialized in a single byte.
        /// </summary>
        public const int MAX_TEXT_LENGTH = 240;
        public const int MAX_RESOLUTION = 240;
    }
}
