using System;
using UnityEngine;

public class AnimatorSpeed : MonoBehaviour
{
	private Animator Animator
	{
		get
		{
			// Casting uses Unity's equality, so a destroyed animator also counts as missing and is
			// looked up again.
			if ((UnityEngine.Object)this._animator == (UnityEngine.Object)null)
			{
				this._animator = this.GetComponent<Animator>();
			}
			return this._animator;
		}
	}

	/// <summary>
	/// Applies the speed at run time, where OnValidate is not called.
	/// </summary>
	private void Start()
	{
		this.OnValidate();
	}

	/// <summary>
	/// Unity calls this in the editor whenever an inspector value changes.
	/// </summary>
	public void OnValidate()
	{
		this.Animator.speed = this.speed;
	}

	[SerializeField]
	private Animator _animator;

	[SerializeField]
	private float speed = 1f;
}
