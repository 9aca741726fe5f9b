/// <summary>
/// Gas variants in prefix blocks. NORMAL_RED is fixed at zero, and each later member counts up by
/// one, so inserting a member shifts every later value.
/// </summary>
public enum GasType{
	NORMAL_RED = 0,
	NORMAL_BLUE,
	NORMAL_YELLOW,
	NORMAL_GREEN,
	NORMAL_PINK,
	NORMAL_WHITE,
	NORMAL_BLACK,

	KANA_A,
	KANA_KA,
	KANA_MA,
	KANA_YA,
	KANA_SO,
	KANA_TE,
	KANA_NU,
	KANA_HE,

	ALPHA_A,
	ALPHA_F,
	ALPHA_H,
	ALPHA_I,
	ALPHA_K,
	ALPHA_M,
	ALPHA_P,
	ALPHA_R,
	ALPHA_T,
	ALPHA_Y,

	VEGI_CARROT,
	VEGI_CARROT2,
	VEGI_CARROT3,

	UFO_STAR,
	UFO_MOON,
	UFO_PLANET
}
