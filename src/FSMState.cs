using System;
using UnityEngine;

[Serializable]
public class FSMState<T, U> where U : IComparable
{
	[HideInInspector]
	protected T Entity;
	public FSMState(){}
	/// <summary>
	/// Entity stays unset until this is called, so call it before Enter.
	/// </summary>
	public void RegisterState(T entity) {Entity = entity; }
	// any new instances must define it's own StateID
	public virtual U StateID
	{
		// Subclasses must override StateID; reading it on the base class throws.
		get { throw new ArgumentException("State ID not spicified in child class"); }
	}
	// check state is active
	public virtual bool IsActive()
	{ return false; }
	// check if we made it to our destination state
	public virtual bool IsEnded()
	{ return true; }
    public virtual void Enter()
	{ }
	// called multiple times during a State's duration
    public virtual void Execute()
	{ }
	// called before leaving this state
    public virtual void Exit()
	{ }
}
