namespace Meldator.NeoRetroBox {
	/// <summary>
	/// A structure that holds the information about a tile set.
	/// </summary>
	public struct TileSet {
			/// <summary>
			/// Tile is alone, all other index values will be the same value.
			/// </summary>
			public int single;
			/// <summary>
			/// Tile is on the left edge, aligned vertically.
			/// </summary>
			public int leftSingle;
			/// <summary>
			/// Tile is neither on the left or right, aligned vertically.
			/// </summary>
			public int midSingle;
			/// <summary>
			/// Tile is on the right edge, aligned vertically.
			/// </summary>
			public int rightSingle;

			/// <summary>
			/// Tile is on the top, unique, alone vertically.
			/// </summary>
			public int singleTop;
			/// <summary>
			/// Tile is in the middle, unique, alone vertically.
			/// </summary>
			public int singleMid;
			/// <summary>
			/// Tile is on the bottom, unique, alone vertically.
			/// </summary>
			public int singleBottom;

			/// <summary>
			/// Tile is on the top left edge.
			/// </summary>
			public int leftTop;
			/// <summary>
			/// Tile is on the top edge, but neither on the left or right.
			/// </summary>
			public int midTop;
			/// <summary>
			/// Tile is on the top right edge.
			/// </summary>
			public int rightTop;

			/// <summary>
			/// Tile is on the left edge, but neither at the top or bottom.
			/// </summary>
			public int leftMid;
			/// <summary>
			/// Tile is neither on the left or right, or the top or bottom. 
			/// </summary>
			public int midMid;
			/// <summary>
			/// Tile is on the right edge, but neither at the top or bottom.
			/// </summary>
			public int rightMid;

			/// <summary>
			/// Tile is on the bottom left edge.
			/// </summary>
			public int leftBottom;
			/// <summary>
			/// Tile is on the bottom, middle.
			/// </summary>
			public int midBottom;
			/// <summary>
			/// Tile is on the bottom right edge.
			/// </summary>
			public int rightBottom;

			/// <summary>
			/// Tile is corner corner of L shape, top left tile.
			/// </summary>
			public int cornerRightBottom;
			/// <summary>
			/// Tile is corner corner of L shape, top right tile.
			/// </summary>
			public int cornerLeftBottom;
			/// <summary>
			/// Tile is corner corner of L shape, bottom left tile.
			/// </summary>
			public int cornerRightTop;
			/// <summary>
			/// Tile is corner corner of L shape, bottom right tile.
			/// </summary>
			public int cornerLeftTop;

			/// <summary>
			/// Tile index used for the Error shape, when no other piece fits the neighbours.
			/// </summary>
			public int error;
	}

	/// <summary>
	/// A enum that holds the information about a tile set.
	/// </summary>
	public enum TileSetShape {
			/// <summary>
			/// Members mirror the TileSet fields one for one and in the same order, so each shape
			/// names the field holding its tile index.
			/// </summary>
			Single,
			LeftSingle,
			MidSingle,
			RightSingle,

			SingleTop,
			SingleMid,
			SingleBottom,
			
			/// <summary>
			/// The nine pieces from LeftTop to RightBottom form a three by three block whose edges
			/// and centre stretch to fill larger areas.
			/// </summary>
			LeftTop,
			MidTop,
			RightTop,

			LeftMid,
			MidMid,
			RightMid,

			LeftBottom,
			MidBottom,
			RightBottom,

			/// <summary>
			/// Each Corner name gives the side its neighbours lie on, so CornerRightBottom is the
			/// top left tile of an L shape.
			/// </summary>
			CornerRightBottom,
			CornerLeftBottom,
			CornerRightTop,
			CornerLeftTop,
			
			/// <summary>
			/// Stays last so adding shapes keeps earlier values unchanged.
			/// </summary>
			Error
	}
}
