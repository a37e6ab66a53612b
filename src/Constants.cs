using UnityEngine;

/// <summary>
/// Game-wide settings: magic colours, UI layers and the minimum screen aspect.
/// </summary>
public class Constants : SingletonPersistent<Constants> {
	// One colour per MagicColor, in the enum's order.
	public Color[] magicColors = {
		new Color(1f, 0.35f, 0.1f, 1f), new Color(0.3f, 1f, 0.3f, 1f), new Color(1f, 0.95f, 0.3f, 1f),
		new Color(0.3f, 0.6f, 1f, 1f), new Color(0.6f, 0.6f, 0.6f, 1f)
	};
	public int UILayerIndex = 5;
	public int spellButtonLayer = 8;
	public float minimumScreenAspectWidth = 3f;
	public float minimumScreenAspectHeight = 2f;

	public int SpellButtonLayerMask { get { return 1 << spellButtonLayer; } }

	public static bool IsInEditor { get { return Application.isEditor; } }

	public Color GetMagicColor(MagicColor magicColor) {
		return magicColors[(int)magicColor];
	}
}
