/*
 * An eatable bread is reparented under a new object carrying a texture sprite mask that uses the
 * shared paint canvas texture. Erasing the canvas therefore cuts bites out of the sprite. Each
 * touch while the bread remains erases the wipe texture at the touched point. When the bread
 * finishes, it hides, its mask parent is destroyed three seconds later and the canvas is reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSBakeryItemBread : TSBakeryItem {
	[SerializeField]
	bool eatable = false;
	int biteCount = 8;
	[SerializeField]
	GameObject canvasDrawPrefab = default(GameObject);
	PaintCanvas _canvas;
	[SerializeField]
	Texture2D canvasTex =  default(Texture2D);

	[SerializeField]
	Texture2D wipeTex = default(Texture2D);

	protected override void Setting () {
		if (eatable) {
			_canvas = FindObjectOfType<PaintCanvas>();

			GameObject maskParent = new GameObject();
			maskParent.transform.position = transform.position;
			transform.parent = maskParent.transform;

			maskParent.transform.localScale = Vector3.one;
			SpriteMask mask = maskParent.AddComponent<SpriteMask>();
			mask.type = SpriteMask.Type.Texture;
			mask.texture = _canvas.tex;
			mask.size = new Vector2(13, 8);
			spriteRenderer.sortingOrder = 100;

			Debug.Log("_canvas:" + _canvas.blankRate);
		}
	}

	protected override void OnTouchBegan (PointerEventData eventData) {
		if (isRemain) {
			if (eatable) {
				// Set from the bread sprite's texture size before every bite; a 256 by 256 texture
				// gives 65536.
				_canvas.pixelNum = spriteRenderer.sprite.texture.width * spriteRenderer.sprite.texture.height;
				BiteMaskDraw(eventData.GetWorldPosition());
				AudioManager.Instance.PlaySE("Bakery/taberu");
				// Only eatable touches count bites, so a non-eatable bread never reaches zero
				// here.
				biteCount--;
			}

			// Finishes once 95% of the canvas is blank or after eight bites, whichever comes
			// first; only an eatable bread has a canvas.
			if ((eatable && _canvas.blankRate > 0.95f) || biteCount <= 0) {
				isRemain = false;
				Destroy(this.transform.parent.gameObject, 3);
				SpriteActivator.SetActiveSprite(gameObject, false);
				AudioManager.Instance.PlaySE("Bakery/tpt_2");
				_canvas.ResetCanvas();
			}
		}
	}

	void BiteMaskDraw(Vector3 touchPos) {
		RaycastHit hit = new RaycastHit();
		// Casts forward from the touch point up to 1000 units; textureCoord is filled only when
		// the hit collider is a MeshCollider.
		if (Physics.Raycast(touchPos, Vector3.forward, out hit, 1000f)) {
			Vector2 pos = new Vector2();
			// UV is scaled to canvas pixels: (0.5, 0.25) on a 512 by 512 base texture gives (256,
			// 128).
			pos.x = hit.textureCoord.x * _canvas.baseTexture.width;
			pos.y = hit.textureCoord.y * _canvas.baseTexture.height;

			// The second point is 0.1% further along, so (256, 128) pairs with about (256.26,
			// 128.13), giving a single-spot erase.
			_canvas.TempleteErase(pos, pos * 1.001f, 0, wipeTex);
		}
	}
}
