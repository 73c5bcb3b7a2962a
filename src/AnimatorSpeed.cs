using System;
using UnityEngine;

public class AnimatorSpeed : MonoBehaviour
{
	private Animator Animator
	{
		get
		{
			// Unity's equality counts a destroyed animator as missing too, so it is looked up again.
			if (this._animator == null)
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
