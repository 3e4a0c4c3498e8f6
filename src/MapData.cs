using System.Text;

namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// Grid of tile values, one int per cell. Values above 255 are kept, so that GameCode.Map can
    /// reject them.
    /// </summary>
    public class MapData
    {
        public readonly int width;
        public readonly int height;

        private readonly int[,] cells;

        public MapData(int width, int height)
        {
            this.width = width;
            this.height = height;
            this.cells = new int[width, height];
        }

        public void Set(int x, int y, int value)
        {
            this.cells[x, y] = value;
        }

        public int Get(int x, int y)
        {
            return this.cells[x, y];
        }

        /// <summary>
        /// A cell outside the map matches only when matchOutOfBounds is true.
        /// </summary>
        public bool Matches(int tileId, int x, int y, bool matchOutOfBounds)
        {
            if (x < 0 || y < 0 || x >= this.width || y >= this.height)
                return matchOutOfBounds;
            return this.cells[x, y] == tileId;
        }

        /// <summary>
        /// One text row per map row, the values separated by spaces.
        /// </summary>
        public string ToDebugString()
        {
            var stringBuilder = new StringBuilder();
            for (int y = 0; y < this.height; y++)
            {
                for (int x = 0; x < this.width; x++)
                {
                    if (x > 0)
                        stringBuilder.Append(' ');
                    stringBuilder.Append(this.cells[x, y]);
                }
                stringBuilder.AppendLine();
            }
            return stringBuilder.ToString();
        }
    }
}
