using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
	/// <summary>
	/// Collects one frame of drawing and audio instructions. Pooled types go back to their pools in
	/// ClearBuffer, and screen-relative coordinates are packed into bytes with the camera and
	/// screen offsets applied.
	/// </summary>
	public class FrameBuffer : IUnpackDrawCoordinates
	{
		public const int MAX_SIZE = 1024;
		const int MAX_SPRITE_INSTRUCTION_COUNT = 512;
		const int MAX_DRAWTEXT_INSTRUCTION_COUNT = 64;
		const int MAX_CLEAR_INSTRUCTION_COUNT = 1;
		const int MAX_LINE_INSTRUCTION_COUNT = 64;
		const int MAX_BATCH_INSTRUCTION_COUNT = 64;

		/// <summary>
		/// Border-Line Pairs can have a maximum of 255 coordinate groups of (x, y) => 255 * 2 = 510 bytes
		/// </summary>
		const int BATCH_COORD_ARRAY_SIZE = 510;
		/// <summary>
		/// Count of pooled coordinate arrays; each open batch holds one until it is executed, and
		/// Dequeue throws once more than this many are open at the same time.
		/// </summary>
		const int BATCH_COORD_ARRAY_COUNT = 255;

		const int MAX_CUSTOM_INSTRUCTION_COUNT = InstructionTypeUtil.CUSTOM_COUNT;

		internal List<Instruction> instructions;

		readonly InstructionFactory<DrawSpriteInstruction> drawSpriteInstructionFactory;
		readonly InstructionFactory<DrawTextInstruction> drawTextInstructionFactory;
		readonly InstructionFactory<ClearInstruction> clearInstructionFactory;
		readonly InstructionFactory<DrawLineInstruction> drawLineInstructionFactory;
		readonly InstructionFactory<BatchDrawSpriteInstruction> drawBatchInstructionFactory;

		Dictionary<int, ReusableByteArray> batchDrawSpriteHashToCoordList;
		Dictionary<byte, ReusableByteArray> batchSetPixelByColor;

		bool batchSetAllPixelsActive = false;
		//Keyed on screen pixel coords, so it can override the value for a given pixel if the same coords are passed multiple times
		Dictionary<int, byte> batchSetPixelAllColors;
		byte[] batchSetPixelAllColorsOutput;

		/// <summary>
		/// We need to Enqueue/Dequeue ReusableByteArray when doing batch draws, but we do not want to new those up, so enqueue before we need them. 
		/// </summary>
		Queue<ReusableByteArray> coordListReuseQueue;

		/// <summary>
		/// When instructions are flushed from the FrameBuffer, there's a danger that the reusable byte arrays get reset and reused before
		/// the actual instructions get executed. In instances where the instructions need to modified, based on a reusable byte array, 
		/// we add them to this pending list to re-check before executing the instructions.
		/// </summary>
		List<Instruction> pendingInstructions;
		Dictionary<InstructionType, Type> customInstructions;
		readonly ScreenData screenData;

		internal float cameraX;
		internal float cameraY;

		public int InstructionCount => instructions.Count;

		public FrameBuffer(ScreenData screenData)
		{
			this.screenData = screenData;
			instructions = new List<Instruction>( MAX_SIZE );
			drawSpriteInstructionFactory = new InstructionFactory<DrawSpriteInstruction>( MAX_SPRITE_INSTRUCTION_COUNT );
			drawTextInstructionFactory = new InstructionFactory<DrawTextInstruction>( MAX_DRAWTEXT_INSTRUCTION_COUNT );
			clearInstructionFactory = new InstructionFactory<ClearInstruction>( MAX_CLEAR_INSTRUCTION_COUNT );
			drawLineInstructionFactory = new InstructionFactory<DrawLineInstruction>( MAX_LINE_INSTRUCTION_COUNT );
			drawBatchInstructionFactory = new InstructionFactory<BatchDrawSpriteInstruction>( MAX_BATCH_INSTRUCTION_COUNT );
			customInstructions = new Dictionary<InstructionType, Type>( MAX_CUSTOM_INSTRUCTION_COUNT );

			coordListReuseQueue = new Queue<ReusableByteArray>( BATCH_COORD_ARRAY_COUNT );
			for (int i = 0; i < BATCH_COORD_ARRAY_COUNT; i++)
			{
				coordListReuseQueue.Enqueue( new ReusableByteArray( BATCH_COORD_ARRAY_SIZE ) );
			}

			//The screen size is known, so the size of the buffers that will be required can be set up front
			batchSetPixelAllColors = new Dictionary<int, byte>( screenData.width * screenData.height );
			// Three bytes per pixel (x, y, color), so even a full-screen batch fits without
			// growing.
			batchSetPixelAllColorsOutput = new byte[screenData.width * screenData.height * 3];

			batchSetPixelByColor = new Dictionary<byte, ReusableByteArray>();
			batchDrawSpriteHashToCoordList = new Dictionary<int, ReusableByteArray>();
			pendingInstructions = new List<Instruction>();
		}

		// INSTRUCTION HANDLING

		public void AddInstruction(Instruction instruction) => instructions.Add( instruction );

		/// <summary>
		/// Must run before the instructions are consumed: a batch's coordinate array is reset and
		/// requeued here, so each batch instruction is resolved against its coordinates first.
		/// </summary>
		public void ExecutePendingInstructions()
		{
			Instruction replacementInstruction = null;
			foreach (var instruction in pendingInstructions)
			{
				switch (ExecutePendingInstruction( instruction, out replacementInstruction ))
				{
					case PendingInstructionExecutionType.Execute:
						break;
					case PendingInstructionExecutionType.Ignore:
						// Remove and IndexOf use instance equality and find the first match, which
						// is the pending instruction itself because pooled objects are not in the
						// list twice.
						instructions.Remove( instruction );
						break;
					case PendingInstructionExecutionType.Replace:
						instructions[instructions.IndexOf( instruction )] = replacementInstruction;
						break;
				}
			}
			pendingInstructions.Clear();
		}

		PendingInstructionExecutionType ExecutePendingInstruction(Instruction instruction, out Instruction replacementInstruction)
		{
			if (instruction is BatchDrawSpriteInstruction batchDrawSpriteInstruction)
				return ExecutePendingBatchDrawSpriteInstruction( batchDrawSpriteInstruction, out replacementInstruction );

			// Only batch sprite draws are ever added to the pending list, so any other type here
			// means an unexpected caller.
			throw new UnsupportedInstructionException( instruction.Type );
		}

		/// <summary>
		/// Takes from the end of the list; throws ArgumentOutOfRangeException when the buffer is
		/// empty.
		/// </summary>
		public Instruction PopInstruction()
		{
			int lastIndex = instructions.Count - 1;
			var instruction = instructions[lastIndex];
			instructions.RemoveAt( lastIndex );
			return instruction;
		}

		public Instruction PeekInstruction()
		{
			int lastIndex = instructions.Count - 1;
			return instructions[lastIndex];
		}

		public TInstruction PeekInstruction<TInstruction>() where TInstruction : Instruction
			=> PeekInstruction() as TInstruction;

		public bool RemoveInstruction(Instruction instruction) => instructions.Remove( instruction );

		public void ExtractInstructions(int index, int count, List<Instruction> outInstructions)
		{
			if (count < 0)
				throw new ArgumentException( $"Count cannot be negative" );

			outInstructions.AddRange( instructions.GetRange( index, count ) );
			instructions.RemoveRange( index, count );
		}

		/// <summary>
		/// Moves the last count instructions to the output in their original order. A count larger
		/// than the buffer gives a negative start index and throws.
		/// </summary>
		public void PopInstructions(int count, List<Instruction> outInstructions)
		{
			if (count < 0)
				throw new ArgumentException( $"Count cannot be negative" );

			int length = instructions.Count;
			int startingIndex = length - count;
			for (int i = startingIndex; i < length; i++)
				outInstructions.Add( instructions[i] );
			// Removing from the end backwards keeps every index below it valid.
			for (int i = length - 1; i >= startingIndex; i--)
				instructions.RemoveAt( i );
		}

		/// <summary>
		/// Only pooled types are returned; types created with new are just dropped with the list.
		/// </summary>
		public void ClearBuffer()
		{
			foreach (var instruction in instructions)
			{
				switch (instruction)
				{
					case DrawSpriteInstruction drawSpriteInstruction:
						drawSpriteInstructionFactory.ReturnToPool( drawSpriteInstruction );
						continue;
					case DrawTextInstruction drawTextInstruction:
						drawTextInstructionFactory.ReturnToPool( drawTextInstruction );
						continue;
					case ClearInstruction clearInstruction:
						clearInstructionFactory.ReturnToPool( clearInstruction );
						continue;
					case DrawLineInstruction drawLineInstruction:
						drawLineInstructionFactory.ReturnToPool( drawLineInstruction );
						continue;
					case BatchDrawSpriteInstruction batchDrawSpriteInstruction:
						drawBatchInstructionFactory.ReturnToPool( batchDrawSpriteInstruction );
						continue;
				}
			}
			instructions.Clear();
		}

		public void RegisterCustomInstruction<TInstruction>(InstructionType instructionType) where TInstruction : Instruction, new()
			=> customInstructions[instructionType] = typeof( TInstruction );

		public void ClearCustomInstruction(InstructionType instructionType) => customInstructions.Remove( instructionType );

		// METHODS USED BY API FUNCTIONS

		public Rect GetBounds(float drawX, float drawY, float width, float height)
		{
			return new Rect( drawX - cameraX, drawY - cameraY, width, height );
		}

		/// <summary>
		/// Grows the rectangle by spread on every side, e.g. spread 1 turns 8x8 at (10,10) into
		/// 10x10 at (9,9).
		/// </summary>
		public Rect GetBounds(float drawX, float drawY, float width, float height, float spread)
		{
			return new Rect(
				drawX - spread - cameraX,
				drawY - spread - cameraY,
				width + spread * 2,
				height + spread * 2
			);
		}

		/// <summary>
		/// A negative shadow offset moves the origin by that offset, and the size always grows by
		/// its absolute value, so the box holds the text and its shadow. For example, shadow (2,-1)
		/// on 8x8 at (0,0) gives 10x9 at (0,-1).
		/// </summary>
		public Rect GetBounds(float drawX, float drawY, float width, float height, float shadowX, float shadowY)
		{
			return new Rect(
				drawX + Mathf.Min( 0, shadowX ) - cameraX,
				drawY + Mathf.Min( 0, shadowY ) - cameraY,
				width + Mathf.Abs( shadowX ),
				height + Mathf.Abs( shadowY )
			);
		}

		public bool OverlapsScreen(Rect drawBounds)
		{
			return screenData.screenBounds.Overlaps( drawBounds );
		}

		/// <summary>
		/// Packed coordinates include the screen offset so a position slightly off-screen still
		/// fits in a byte; UnpackXToScreen removes it again.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public byte PackX(float drawX) => MathUtil.RoundToByte( drawX - cameraX + screenData.xOffset );

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public byte PackY(float drawY) => MathUtil.RoundToByte( drawY - cameraY + screenData.yOffset );

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public byte DrawToScreenX(float drawX) => MathUtil.RoundToByte( drawX - cameraX );

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public byte DrawToScreenY(float drawY) => MathUtil.RoundToByte( drawY - cameraY );

		/// <summary>
		/// Inverse of DrawToScreenX except for rounding, since the camera can be fractional.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public int ScreenToDrawX(byte screenX) => screenX + Mathf.RoundToInt( cameraX );

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public int ScreenToDrawY(byte screenY) => screenY + Mathf.RoundToInt( cameraY );

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public int UnpackXToScreen(byte packedX) => packedX - screenData.xOffset;

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		public int UnpackYToScreen(byte packedY) => packedY - screenData.yOffset;

		// API FUNCTIONS BELOW

		public void Cls(byte colorId)
		{
			var clearInstruction = clearInstructionFactory.Create();
			clearInstruction.SetValues( colorId );
			AddInstruction( clearInstruction );
		}

		public void Camera(float cameraX, float cameraY)
		{
			this.cameraX = cameraX;
			this.cameraY = cameraY;
		}

		/// <summary>
		/// Should custom instructions be supported? Rationale below.
		/// Supporting custom instructions would allow new drawing behavior to be added without having to write all the custom RenderInstruction()
		/// behavior required for rendering a new instruction. But changing the dictionary() etc is not great - the FrameBufferSerializer is not
		/// extensible either, so you wouldn't get a full end to end justification for adding the call as you could get for the rest of the drawing
		/// calls (which serialize/deserialize nicely to a json protocol with descriptive names)
		/// </summary>
		public Instruction CreateInstructionForType(InstructionType instructionType)
		{
			switch (instructionType)
			{
				case InstructionType.Clear:
					return clearInstructionFactory.Create();
				case InstructionType.FillRect:
					return new FillRectInstruction();
				case InstructionType.DrawLine:
					return drawLineInstructionFactory.Create();
				case InstructionType.DrawMap:
					return new DrawMapInstruction();
				case InstructionType.DrawSprite:
					return drawSpriteInstructionFactory.Create();
				case InstructionType.DrawSpriteSheet:
					return new DrawSpriteSheetInstruction();
				case InstructionType.DrawSpriteWithOutline:
					return new DrawSpriteWithOutlineInstruction();
				case InstructionType.DrawText:
					return drawTextInstructionFactory.Create();
				case InstructionType.DrawTextWithShadow:
					return new DrawTextWithShadowInstruction();
				case InstructionType.DrawTextWithOutline:
					return new DrawTextWithOutlineInstruction();
				case InstructionType.Opacity:
					return new OpacityInstruction();
				case InstructionType.PlayMusic:
					return new PlayMusicInstruction();
				case InstructionType.PlaySoundEffect:
					return new PlaySoundEffectInstruction();
				case InstructionType.SetPixel:
					return new SetPixelInstruction();
				case InstructionType.BatchSetPixel:
					return new BatchSetPixelInstruction();
				case InstructionType.BatchSetPixelAllColors:
					return new BatchSetPixelAllColorsInstruction();
				case InstructionType.BatchDrawSprite:
					return drawBatchInstructionFactory.Create();
				case InstructionType.Custom1:
				case InstructionType.Custom2:
				case InstructionType.Custom3:
				case InstructionType.Custom4:
				case InstructionType.Custom5:
				case InstructionType.Custom6:
				case InstructionType.Custom7:
				case InstructionType.Custom8:
					
					//Will throw if invalid
					return (Instruction)Activator.CreateInstance( customInstructions[instructionType] );
			}
	
			throw new UnsupportedInstructionException( instructionType );
		}

		public void SetOpacity(float opacity)
		{
			var instruction = new OpacityInstruction();
			// Maps 0..1 opacity to 0..255, e.g. 0.5 rounds to 128.
			instruction.SetValues( MathUtil.RoundToByte( 255 * opacity ) );
			AddInstruction( instruction );
		}

		public void FillRect(float drawX, float drawY, float width, float height, byte color)
		{
			var instruction = new FillRectInstruction();
			instruction.SetValues( PackX( drawX ), PackY( drawY ), MathUtil.ClampToByte( width ), MathUtil.ClampToByte( height ), color );
			AddInstruction( instruction );
		}

		public void DrawSprite(ushort spriteId, float drawX, float drawY, int width, int height, bool flipX, bool flipY)
		{
			// Plain casts wrap, not clamp: a width of 300 becomes 44.
			byte _width = (byte)width;
			byte _height = (byte)height;
			int hashCode = SpriteInstructionUtil.GetSpriteParametersHashCode( spriteId, _width, _height, flipX, flipY );
			// While a batch is open for these exact sprite parameters, the draw only appends its
			// coordinates and creates no instruction.
			if (batchDrawSpriteHashToCoordList.TryGetValue( hashCode, out ReusableByteArray coordList ))
			{
				coordList.Add( PackX( drawX ) );
				coordList.Add( PackY( drawY ) );
				return;
			}

			var instruction = drawSpriteInstructionFactory.Create();
			instruction.SetValues( spriteId, PackX( drawX ), PackY( drawY ), _width, _height, flipX, flipY );
			AddInstruction( instruction );
		}

		public void DrawSpriteWithOutline(ushort spriteId, float drawX, float drawY, byte outlineColor, int width, int height, bool flipX = false, bool flipY = false)
		{
			var instruction = new DrawSpriteWithOutlineInstruction();
			instruction.SetValues( spriteId, PackX( drawX ), PackY( drawY ), outlineColor, (byte)width, (byte)height, flipX, flipY );
			AddInstruction( instruction );
		}

		public void DrawSpriteSheet(float drawX, float drawY, int spriteSheetX, int spriteSheetY, int spriteSheetW, int spriteSheetH, int drawWidth, int drawHeight, bool flipX, bool flipY)
		{
			var instruction = new DrawSpriteSheetInstruction();
			instruction.SetValues( PackX( drawX ), PackY( drawY ), (ushort)spriteSheetX, (ushort)spriteSheetY, (ushort)spriteSheetW, (ushort)spriteSheetH, (byte)drawWidth, (byte)drawHeight, flipX, flipY );
			AddInstruction( instruction );
		}

		public void DrawLine(float startX, float startY, float endX, float endY, byte color)
		{
			var instruction = drawLineInstructionFactory.Create();
			instruction.SetValues( PackX( startX ), PackY( startY ), PackX( endX ), PackY( endY ), color );
			AddInstruction( instruction );
		}

		public void DrawMap(byte[] spriteIds, int x, int y, int width, int height)
		{
			var instruction = new DrawMapInstruction();
			instruction.SetValues( spriteIds, PackX( x ), PackY( y ), (byte)width, (byte)height );
			AddInstruction( instruction );
		}

		public void DrawText(string text, float drawX, float drawY, byte color, byte fontId)
		{
			var instruction = drawTextInstructionFactory.Create();
			instruction.SetValues( text, PackX( drawX ), PackY( drawY ), color, fontId );
			AddInstruction( instruction );
		}

		public void DrawTextWithShadow(string text, float drawX, float drawY, byte color, byte shadowColor, int shadowX,  int shadowY, byte fontId)
		{
			var instruction = new DrawTextWithShadowInstruction();
			instruction.SetValues( text, PackX( drawX ), PackY( drawY ), color, shadowColor, MathUtil.PackSignedByte( shadowX ), MathUtil.PackSignedByte( shadowY ), fontId );
			AddInstruction( instruction );
		}

		public void DrawTextWithOutline(string text, float drawX, float drawY, byte color, byte outlineColor, byte fontId)
		{
			var instruction = new DrawTextWithOutlineInstruction();
			instruction.SetValues( text, PackX( drawX ), PackY( drawY ), color, outlineColor, fontId );
			AddInstruction( instruction );
		}

		public void PlaySoundEffect(byte soundEffectId)
		{
			var instruction = new PlaySoundEffectInstruction();
			instruction.SetValues( soundEffectId );
			AddInstruction( instruction );
		}

		public void PlayMusic(byte musicId)
		{
			var instruction = new PlayMusicInstruction();
			instruction.SetValues( musicId );
			AddInstruction( instruction );
		}

		/// <summary>
		/// Sets a pixel to a color
		/// This call is assumed to be called frequently, and is likely to be optimized further (use batch performance improvements provided by the public calls)
		/// </summary>
		public void SetPixel(float x, float y, byte color)
		{
			// The all-colors batch takes priority over per-color batches and single pixels. Keys
			// are screen coordinates without the packing offset, so a pixel set twice keeps only
			// its last color. A pixel off the screen is dropped, as its key would fall in another row.
			if (batchSetAllPixelsActive)
			{
				byte screenX = DrawToScreenX( x );
				byte screenY = DrawToScreenY( y );
				if (screenX >= screenData.width || screenY >= screenData.height)
				{
					return;
				}
				int hashKey = screenX + screenY * screenData.width;
				batchSetPixelAllColors[hashKey] = color;
				return;
			}
			if (batchSetPixelByColor.TryGetValue( color, out ReusableByteArray coordList ))
			{
				coordList.Add( PackX( x ) );
				coordList.Add( PackY( y ) );
				return;
			}

			var instruction = new SetPixelInstruction();
			instruction.SetValues( PackX( x ), PackY( y ), color );
			AddInstruction( instruction );
		}

		/// <summary>
		/// Creates a reusable list to store coordinates associated with SetPixel calls for the given color,
		/// so that the list can be batched together and drawn with a single draw call
		/// </summary>
		/// <param name="colorId"></param>
		public void BatchCollectSetPixel(byte colorId)
		{
			if (batchSetPixelByColor.ContainsKey( colorId ) == false)
			{
				// Opening an already open color batch is ignored, so it does not consume a second
				// array.
				batchSetPixelByColor.Add( colorId, coordListReuseQueue.Dequeue() );
			}
		}

		/// <summary>
		/// Creates a FrameBuffer instruction to draw all of the collected coordinates for the given color
		/// </summary>
		/// <param name="colorId"></param>
		public void BatchExecuteSetPixel(byte colorId)
		{
			if (batchSetPixelByColor.TryGetValue( colorId, out ReusableByteArray coordList ))
			{
				var instruction = new BatchSetPixelInstruction();
				instruction.SetValues( colorId, coordList );
				AddInstruction( instruction );
				// The array is reset right after being handed to the instruction; the instruction
				// must copy the coordinates in SetValues, or they are lost.
				coordList.Reset();
				coordListReuseQueue.Enqueue( coordList );
				batchSetPixelByColor.Remove( colorId );
			}
		}

		/// <summary>
		/// Prepares to batch SetPixel calls where each pixel could have a different color. The pixels are stored by pixel screen position, and 
		/// if SetPixel is called for the same coordinates multiple times, when the batch instruction is executed, the value will be set only once
		/// with the last known value
		/// </summary>
		public void BatchCollectSetPixelAllColors()
		{
			if (batchSetAllPixelsActive)
			{
				throw new Exception( "BatchCollectSetPixelAllColors is already active, it cannot be active again. Call Execute before re-using" );
			}

			batchSetAllPixelsActive = true;
			batchSetPixelAllColors.Clear();
		}

		/// <summary>
		/// Creates a FrameBuffer instruction to draw a batch of setpixel calls where each pixel can have its own color
		/// </summary>
		public void BatchExecuteSetPixelAllColors()
		{
			// The flag is cleared even when nothing was collected, so Collect may be called again.
			batchSetAllPixelsActive = false;
			var batchSetPixelCount = batchSetPixelAllColors.Count;
			if (batchSetPixelCount == 0)
			{
				return;
			}

			var instruction = new BatchSetPixelAllColorsInstruction();
			int i = 0;
			foreach (var kvp in batchSetPixelAllColors)
			{
				int hashKey = kvp.Key;
				// Inverse of the key from SetPixel, e.g. width 128 and key 300 gives x 44, y 2.
				int x = hashKey % screenData.width;
				int y = hashKey / screenData.width;

				// Stored x and y are unpacked screen coordinates, unlike the packed ones used by
				// other instructions.
				batchSetPixelAllColorsOutput[i++] = (byte)x;
				batchSetPixelAllColorsOutput[i++] = (byte)y;
				batchSetPixelAllColorsOutput[i++] = kvp.Value;
			}

			// The shared output array is reused by the next batch, and the count as a ushort wraps
			// above 65535 pixels.
			instruction.SetValues( batchSetPixelAllColorsOutput, (ushort)batchSetPixelCount );

			AddInstruction( instruction );
		}

		/// <summary>
		/// Opens a batch for these sprite parameters and queues its instruction now, so it keeps
		/// its place in draw order; the coordinates are filled in later by DrawSprite and resolved
		/// in ExecutePendingInstructions.
		/// </summary>
		public void BatchCollectAndExecuteDrawSprite(ushort spriteId, byte width, byte height, bool flipX, bool flipY)
		{
			int hashCode = SpriteInstructionUtil.GetSpriteParametersHashCode( spriteId, width, height, flipX, flipY );
			if (batchDrawSpriteHashToCoordList.ContainsKey( hashCode ) == false)
			{
				var instruction = drawBatchInstructionFactory.Create();
				instruction.SetValues( spriteId, width, height, flipX, flipY );
				instructions.Add( instruction );

				//If all of the callers group into 2 coordinate calls and just become a DrawSprite Instruction, we want to remove whatever was added
				pendingInstructions.Add( instruction );
				batchDrawSpriteHashToCoordList.Add( hashCode, coordListReuseQueue.Dequeue() );
			}
		}

		PendingInstructionExecutionType ExecutePendingBatchDrawSpriteInstruction(BatchDrawSpriteInstruction batchDrawSpriteInstruction, out Instruction replacementInstruction)
		{
			int hashCode = batchDrawSpriteInstruction.GetSpriteParametersHashCode();
			if (batchDrawSpriteHashToCoordList.TryGetValue( hashCode, out ReusableByteArray coordList ))
			{
				PendingInstructionExecutionType pendingInstructionExecution;
				// Length counts bytes, two per sprite: none drawn drops the instruction, and a
				// single sprite becomes a plain DrawSprite.
				if (coordList.length == 0)
				{
					replacementInstruction = null;
					pendingInstructionExecution = PendingInstructionExecutionType.Ignore;
					drawBatchInstructionFactory.ReturnToPool( batchDrawSpriteInstruction );
				}
				else if (coordList.length == 2)
				{
					var instruction = drawSpriteInstructionFactory.Create();
					instruction.SetValues( batchDrawSpriteInstruction.spriteId, coordList.bytes[0], coordList.bytes[1], batchDrawSpriteInstruction.tileWidth, batchDrawSpriteInstruction.tileHeight, batchDrawSpriteInstruction.flipX, batchDrawSpriteInstruction.flipY );
					replacementInstruction = instruction;
					pendingInstructionExecution = PendingInstructionExecutionType.Replace;
					drawBatchInstructionFactory.ReturnToPool( batchDrawSpriteInstruction );
				}
				else
				{
					replacementInstruction = null;
					// The batch keeps the coordinates and runs as queued. The array is reset
					// below, so SetCoords has to keep its own copy.
					batchDrawSpriteInstruction.SetCoords( coordList );
					pendingInstructionExecution = PendingInstructionExecutionType.Execute;
				}

				coordList.Reset();
				coordListReuseQueue.Enqueue( coordList );
				batchDrawSpriteHashToCoordList.Remove( hashCode );
				return pendingInstructionExecution;
			}
			replacementInstruction = null;
			// No open batch matches this instruction, so it is dropped from the list.
			return PendingInstructionExecutionType.Ignore; 
		}

		public override string ToString()
		{
			var stringBuilder = new StringBuilder();
			var instructionCount = instructions.Count;
				
			stringBuilder.Append( "[FrameBuffer Instructions[" );
			stringBuilder.Append( instructionCount );
			stringBuilder.AppendLine( "] = {");
			for (int i = 0; i < instructionCount; i++)
			{
				stringBuilder.Append( "  [" );
				stringBuilder.Append( i );
				stringBuilder.Append( "] = " );
				stringBuilder.Append( instructions[i] );
				if (i < instructionCount - 1)
				{
					stringBuilder.AppendLine( "," );
				}
			}
			stringBuilder.AppendLine();
			stringBuilder.Append( "}]" );
			return stringBuilder.ToString();
		}

		public enum PendingInstructionExecutionType
		{
			Ignore,
			Execute,
			Replace,

		}	
	}
}
