/*
 * Lists the kinds of drawing, audio and custom instructions as byte-sized values, with a constant
 * giving the number of custom slots.
 */
namespace Meldator.NeoRetroBox {

	public enum InstructionType : byte { 
		Clear,
		FillRect,
		Opacity,
		DrawSprite,
		BatchDrawSprite,
		DrawSpriteWithOutline,
		DrawSpriteSheet,
		SetPixel,
		BatchSetPixel,
		BatchSetPixelAllColors,
		DrawText,
		DrawTextWithShadow,
		DrawTextWithOutline,
		DrawLine,
		PlaySoundEffect,
		PlayMusic,
		DrawMap,
		Custom1,
		Custom2,
		Custom3,
		Custom4,
		Custom5,
		Custom6,
		Custom7,
		Custom8,
	}

	public static class InstructionTypeUtil { 
		/// <summary>
		/// Matches the eight Custom members of InstructionType; change both together.
		/// </summary>
		public const int CUSTOM_COUNT = 8;
	}
}
