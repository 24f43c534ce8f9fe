/// <summary>
/// Holds the sorting-order values given to in-game renderers, where a larger number draws above a
/// smaller one within the same sorting layer. For example, the game-over screen effect uses
/// ScreenEffect (71), which is above every unit-related entry; only the two tutorial entries sit
/// higher.
/// </summary>
public class IngameLayerSortOrder {
	public const int Tile            = 10;
    public const int Poster          = 11;

	public const int UnitShadow      = 30;
	public const int TileCursor      = 31;	

	public const int Piece           = 35;
	public const int UnitAula        = 50;
	public const int Unit            = 60;
	public const int GrayScreen      = 61;
    public const int FocusUnit       = 62;
    public const int FocusTrap       = 63;
    public const int UnitParticle    = 64;
    public const int DressIcon       = 65;
    public const int AttackMarker    = 66;
    public const int HpGauge         = 67;
    public const int DamageNumber    = 68;
    public const int DressText       = 69;
    public const int Spotlight       = 70;
    public const int ScreenEffect    = 71;
	public const int TutorialUi      = 72; // チュートリアルUI
	public const int TutorialUi2     = 73;
}
