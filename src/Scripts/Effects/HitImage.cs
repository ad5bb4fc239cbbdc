/*
 * Drives visual feedback for an object through one shared material. Awake walks the hierarchy,
 * takes the first renderer whose material name contains hit_material and that is not tagged
 * skip-set-material, assigns that same instance to every later matching renderer, and records its
 * tint as the normal color. Tint, glow and scale effects then act on that one material or on the
 * transform. The ColorCoroutine setter stops any running highlight before storing a new one, so
 * highlights do not overlap.
 */
using System.Collections;
using UnityEngine;

namespace game
{
	public class HitImage : MonoBehaviour 
	{
		private static readonly string MaterialName = "hit_material";
		private static readonly string ShaderGlowParameterName = "_HighlightVisibility";
        /// <summary>
        /// The id is shared across instances and reassigned in every Awake to the id of _TintColor.
        /// </summary>
        private static int PropertyId;

		Material _singleMaterial;
		/// <summary>
		/// _baseColor is what ResetTempColor returns to; SetTempColor changes the tint without
		/// touching it.
		/// </summary>
		Color _baseColor = Color.gray;
		Color _normalColor = Color.gray;
		Coroutine _currentColorCoroutine;

		Coroutine ColorCoroutine
		{
			get
			{
				return _currentColorCoroutine;
			}
			set
			{
				if (_currentColorCoroutine != null)
					StopCoroutine(ColorCoroutine);
				
				_currentColorCoroutine = value;
			}
		}
		 

	    public void GlowOn(float value) {
		    _singleMaterial.SetFloat(ShaderGlowParameterName, value);
	    }

		public Color GetNormalColor()
		{
			return _normalColor;
		}

		public void SetNormalColor()
		{
			_baseColor = _normalColor;
			SetTintColor(_baseColor);
		}

		public void SetBaseColor(Color c)
		{
			_baseColor = c;
			SetTintColor(_baseColor);
		}

		public void SetTempColor(Color c)
		{
			SetTintColor(c);
		}

		public void ResetTempColor()
		{
			SetTintColor(_baseColor);
		}

		public void HighlightRed()
		{
			Highlight(Color.red);
		}

		public void Highlight(Color color)
		{
			if (ColorCoroutine != null)
				StopCoroutine(ColorCoroutine);

			ColorCoroutine = StartCoroutine(HighlightRoutine(color));
		}

		public void JumpEffect()
		{
			StartCoroutine(MainImageJump());
		}

		public void OnClickAnimation(bool interactionSuccess)
		{
			if (!interactionSuccess)
			{
				HighlightRed();
			}
		}

		void Awake()
		{
            PropertyId = Shader.PropertyToID("_TintColor");
			AddNodeMaterial(transform);
			_normalColor = _singleMaterial.GetColor(PropertyId);
		}

		void SetTintColor(Color c)
		{
			_singleMaterial.SetColor(PropertyId, c);
		}

		public void GenerateResourcesEffect()
		{
			StartCoroutine(GenerateResources());
		}

		public void DisableRenderers(bool b)
		{
			var renderers = GetComponentsInChildren<Renderer>(true);
			foreach (var r in renderers)
			{
				r.enabled = !b;
			}
		}

		IEnumerator GenerateResources()
		{
			// Runs the white highlight to completion and then the jump, one after the other.
			yield return HighlightRoutine(Color.white);
			yield return MainImageJump();
		}

		IEnumerator MainImageJump()
		{
			var baseScale = transform.localScale;
			var startLocalScale = new Vector3(baseScale.x, baseScale.y, baseScale.z);
			float A = -0.027283704f;
			var timePassed = 0f;
			while (timePassed < 0.5f)
			{
				timePassed += Time.deltaTime;
				// For half a second the scale oscillates around its starting value by at most the
				// magnitude of A, and it is then restored exactly.
				var a = A * Mathf.Sin(25.132742f * timePassed);
				var coef = 1f + a;
				transform.localScale = startLocalScale * coef;
				yield return null;
			}

			transform.localScale = startLocalScale;
		}

		IEnumerator HighlightRoutine(Color color)
		{
			float amplitudeCoeff = 0.4f;

			for (int i = 0; i < 3; i++)
			{
				float timePassed = 0;
				while (timePassed <= 0.7f)
				{
					timePassed += Time.deltaTime;
					// The tint follows a parabola over each 0.7-second pulse: 0 at the start and
					// end, peaking at amplitudeCoeff 0.4 at 0.35 s, so it moves at most 40% of the
					// way to the highlight color, three times in a row.
					float timeCoeff = -(timePassed) * (timePassed - 0.7f) / Mathf.Pow(0.7f / 2, 2) * amplitudeCoeff;
					Color curColor = Color.Lerp(_normalColor, color, timeCoeff);
					SetTempColor(curColor);
					yield return null;
				}
			}
			// The highlight ends by making the normal color the base color, which replaces any
			// base color set through SetBaseColor.
			SetNormalColor();
		}

		void AddNodeMaterial(Transform node)
		{
			var nodeRenderer = node.GetComponent<Renderer>();
			if (nodeRenderer && nodeRenderer.material.name.Contains(MaterialName) && !nodeRenderer.gameObject.CompareTag("skip-set-material"))
			{
				if (_singleMaterial == null)
				{
					_singleMaterial = nodeRenderer.material;
					// Renderer.material returns a per-renderer instance; this first instance is
					// renamed after the parent, and later matching renderers are pointed at it.
					_singleMaterial.name = "hit_material for " + transform.parent.name;
				}
				else
				{
					nodeRenderer.material = _singleMaterial;
				}
			}

			var childCount = node.childCount;

			for (int i = 0; i < childCount; i++)
			{
				Transform nodeChild = node.GetChild(i);
				AddNodeMaterial(nodeChild);
			}
		}
	}
}
