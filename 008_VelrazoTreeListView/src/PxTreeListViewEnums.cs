/*
 * Declares the enumerations for item state, hit-test zones, owner-drawing phases and draw results.
 */
namespace Velrazo.TreeListView
{
	public enum ItemState { isNormal, isSelected };

	public enum HitTest { htHeader, htExpandGlyph };

	public enum PxOwnerDrawState { 
		odsAll,
		odsBackground,
		odsContent
	};

	public enum PxOwnerDrawResults { odrDefault, odrCustom };
}
