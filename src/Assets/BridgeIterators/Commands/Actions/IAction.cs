/*
 * Declares command interfaces that run an action, with or without one typed parameter.
 */
using UnityEngine;

public interface IAction {
	void DoAction();
}

public interface IAction1<T1> {
	void DoAction( T1 param );
}
