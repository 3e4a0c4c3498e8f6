/*
 * A Unity debug overlay. It compares the network serializer's current byte count against a
 * per-frame budget of 340 and draws a bar that changes colour as the load rises. It also lets you
 * pick an instruction from the game's frame buffer. The picked instruction is serialized into a
 * scratch buffer to show its byte cost and compression. The choice is passed back to GameData as a
 * debug flag and a count of instructions to draw. The Next Frame button turns that debug view off
 * until the game has executed at least one more frame.
 */
using System;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
  public class FrameBudgetWidget : MonoBehaviour
  {
    public bool displayWidget = true;

    private bool debugOverrideActive;
    /// <summary>
    /// A float because it is the slider's value. It is floored and clamped to a real index before
    /// use.
    /// </summary>
    private float debugOverrideInstruction;

    private bool shouldSwapToDebugNextFrame;
    /// <summary>
    /// The value of framesExecuted when Next Frame was pressed. Debug view comes back on once the
    /// game has run past it.
    /// </summary>
    private ulong swapToDebugAfterFrame;

    private GameData gameData;

    private Texture2D backgroundTexture;
    private Texture2D darkRedTexture;
    private Texture2D redTexture;
    private Texture2D orangeTexture;
    private Texture2D yellowTexture;
    private Texture2D greenTexture;

    private GUIStyle boldLabel;
    /// <summary>
    /// Thresholds are fractions of MAX_BYTE_COUNT: 80% is 272, 50% is 170, 25% is 85 and 12.5% is
    /// 42.5, which rounds to 42. They must stay in ascending order for the colour chain below.
    /// </summary>
    private readonly int VERY_HIGH_BYTE_COUNT = Mathf.RoundToInt(MAX_BYTE_COUNT * 0.8f);
    private readonly int HIGH_BYTE_COUNT = Mathf.RoundToInt(MAX_BYTE_COUNT * 0.5f);
    private readonly int MID_BYTE_COUNT = Mathf.RoundToInt(MAX_BYTE_COUNT * 0.25f);
    private readonly int LOW_BYTE_COUNT = Mathf.RoundToInt(MAX_BYTE_COUNT * 0.125f);

    private const int GUI_PADDING = 4;
    private const int MAX_BYTE_COUNT = 340;

    private byte[] serializationDump;

    private void Awake()
    {
      gameData = GetComponent<GameData>();

      // A scratch target for serializing the selected instruction. That instruction must fit in
      // 1024 bytes.
      serializationDump = new byte[1024];

      backgroundTexture = CreateTexture(new Color(0.3f, 0.3f, 0.3f, 0.8f));

      darkRedTexture = CreateTexture(new Color(0.5f, 0, 0, 1));
      redTexture = CreateTexture(new Color(1, 0, 0, 1));
      orangeTexture = CreateTexture(new Color(1, 0.5f, 0, 1));
      yellowTexture = CreateTexture(new Color(1, 1, 0, 1));
      greenTexture = CreateTexture(new Color(0, 0.8f, 0, 1));
    }

    private Texture2D CreateTexture(Color color)
    {
      // A 1x1 texture; GUI.DrawTexture stretches it to fill each rectangle, giving a solid colour.
      var texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
      texture.SetPixel(0, 0, color);
      texture.Apply(updateMipmaps: true, makeNoLongerReadable: false);
      return texture;
    }

    void OnGUI()
    {
      if (!this.displayWidget)
      {
        return;
      }

      // Set up our GUI skin styles.
      if (boldLabel == null)
      {
        // Built lazily here because Unity's GUI.skin can only be used inside OnGUI.
        this.boldLabel = new GUIStyle(GUI.skin.label);
        this.boldLabel.fontStyle = FontStyle.Bold;
      }

      // Determine widget's rectangle on the screen.
      Rect rect = new Rect(8, 8, 320, 220);

      // Calculate the inner rect.
      Rect contentRect = new RectOffset(GUI_PADDING, GUI_PADDING, GUI_PADDING, GUI_PADDING).Remove(rect);

      GUI.DrawTexture(rect, backgroundTexture);
      GUILayout.BeginArea(contentRect);

      GUILayout.Label("Frame Budget", boldLabel);
      GUILayout.Label("Budget = (10KB/s @ 30FPS) = 340bytes/frame");

      {
        int framesSinceLastSync = gameData.networkSerializationController.FramesSinceLastSync;
        int syncCount = gameData.networkSerializationController.SyncFrameCount;
        int totalByteCount = gameData.networkSerializationController.TotalByteCount;

        Texture2D barTexture;
        // A fraction from 0 to 1, clamped by InverseLerp; 170 bytes gives 0.5, and anything over
        // 340 gives 1.
        float lerpValue = Mathf.InverseLerp(0, MAX_BYTE_COUNT, totalByteCount);

        GUILayout.Label($"{totalByteCount} / {MAX_BYTE_COUNT} (Buffer Count={framesSinceLastSync}, Sync Count={syncCount})");

        // Draw proportion bar
        Rect textureRect = GUILayoutUtility.GetAspectRect(30);
        // The first threshold the count falls below picks the colour. For example, 100 bytes is
        // not below 42 or 85 but is below 170, so the bar is orange.
        if (totalByteCount < LOW_BYTE_COUNT)
        {
          barTexture = greenTexture;
        }
        else if (totalByteCount < MID_BYTE_COUNT)
        {
          barTexture = yellowTexture;
        }
        else if (totalByteCount < HIGH_BYTE_COUNT)
        {
          barTexture = orangeTexture;
        }
        else if (totalByteCount < VERY_HIGH_BYTE_COUNT)
        {
          barTexture = redTexture;
        }
        else
        {
          barTexture = darkRedTexture;
        }

        GUI.DrawTexture(textureRect, backgroundTexture);

        Rect internalRect = textureRect;
        // Scales the full-width background rectangle down to the used fraction of the budget.
        internalRect.width *= lerpValue;
        GUI.DrawTexture(internalRect, barTexture);
      }

      // Toggle
      bool previouslyOverriden = debugOverrideActive;
      GUILayout.BeginHorizontal();
      debugOverrideActive = GUILayout.Toggle(debugOverrideActive, "Framebuffer Debug?");

      if (GUILayout.Button("Next Frame"))
      {
        // Debug view is switched off now and restored on a later frame by the check below.
        this.shouldSwapToDebugNextFrame = true;

        this.debugOverrideActive = false;

        this.swapToDebugAfterFrame = gameData.framesExecuted;
      }

      if (GUILayout.Button("Log Buffer"))
      {
        Debug.Log(gameData.frameBuffer);
      }

      GUILayout.EndHorizontal();

      // When this restores the override, previouslyOverriden was false, so the block after it
      // moves the slider to the last instruction.
      if (this.shouldSwapToDebugNextFrame && gameData.framesExecuted > swapToDebugAfterFrame)
      {
        this.debugOverrideActive = true;
        this.shouldSwapToDebugNextFrame = false;
      }

      // With an empty instruction list this is -1, and there is no instruction to show.
      int maxSelectable = this.gameData.frameBuffer.instructions.Count - 1;
      // Each time the override turns on, the selection jumps to the newest instruction.
      if (!previouslyOverriden && debugOverrideActive)
      {
        debugOverrideInstruction = maxSelectable;
      }
      int currentSelectedInstruction = Mathf.Clamp(Mathf.FloorToInt(debugOverrideInstruction), 0, maxSelectable);

      if (debugOverrideActive && maxSelectable >= 0)
      {
        debugOverrideInstruction = GUILayout.HorizontalSlider(debugOverrideInstruction, 0, maxSelectable);
        Instruction selectedInstruction = gameData.frameBuffer.instructions[currentSelectedInstruction];

        int bytesWritten = 0;
        // Writing starts at index 0, so byte 0 is the type-and-compression byte that is decoded
        // next.
        var byteCost = selectedInstruction.Serialize(serializationDump, ref bytesWritten);

        InstructionType instrType;
        InstructionCompression compression;
        InstructionUtil.UnpackTypeAndCompression(serializationDump[0], out instrType, out compression);

        GUILayout.Label($"{currentSelectedInstruction} / {maxSelectable} - ByteCost:{byteCost} Compression:{compression}");
        GUILayout.Label(selectedInstruction.ToString());
      }

      // Sent to GameData on every GUI call, whether or not the override is on.
      gameData.debugOverride = debugOverrideActive;
      // Instructions 0 through the selected one are drawn, which is why one is added here; with
      // no instruction, none.
      gameData.debugOverrideInstructionCount = Mathf.Min(currentSelectedInstruction + 1, maxSelectable + 1);
      GUILayout.EndArea();
    }

    /// <summary>
    /// Draws the text in black four times, each offset by one pixel diagonally, then once in white
    /// on top, which gives an outline.
    /// </summary>
    private void DrawOutlineLabel(Rect rect, string text)
    {
      GUI.contentColor = Color.black;
      Rect labelRect = rect;
      labelRect.x += 1;
      labelRect.y += 1;
      GUI.Label(labelRect, text, boldLabel);
      labelRect = rect;
      labelRect.x -= 1;
      labelRect.y += 1;
      GUI.Label(labelRect, text, boldLabel);
      labelRect = rect;
      labelRect.x -= 1;
      labelRect.y -= 1;
      GUI.Label(labelRect, text, boldLabel);
      labelRect = rect;
      labelRect.x += 1;
      labelRect.y -= 1;
      GUI.Label(labelRect, text, boldLabel);

      GUI.contentColor = Color.white;
      GUI.Label(rect, text, boldLabel);
    }
  }
}
