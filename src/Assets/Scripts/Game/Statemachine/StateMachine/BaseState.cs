/*
 * Abstract base for states: the enter and exit hooks do nothing by default, and Tick yields once
 * per step forever until its caller stops iterating it.
 */
using System.Collections;

namespace game { 
	public abstract class BaseState {

		public virtual void OnStateEnter(){}

		public virtual void OnStateExit(){}

		public virtual IEnumerator Tick() {
			while (true) 
			{
				yield return null;
			}
		}
	}
}
