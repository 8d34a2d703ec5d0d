/*
 * Keeps one current State and passes each frame on to it. ShiftTo raises the old state's OnEnd and
 * then the new one's OnStart, and Update and FixedUpdate relay to the current state's subjects.
 * Before the first ShiftTo nothing is relayed, and shifting to the state already current ends it
 * and then starts it again.
 */
using UnityEngine;
using UniRx;

public class StateManager : SingletonMonoBehaviour<StateManager>
{
    public class State
    {
        public readonly Subject<Unit> OnStart = new Subject<Unit>(), OnEnd = new Subject<Unit>(),
            OnUpdate = new Subject<Unit>(), OnFixedUpdate = new Subject<Unit>();
    }

    // Back: back to the title.
    public static readonly State Result = new State(), RouletteUI = new State(), Back = new State();

    private State current;

    public void ShiftTo(State next)
    {
        current?.OnEnd.OnNext(Unit.Default);
        current = next;
        current.OnStart.OnNext(Unit.Default);
    }

    private void Update()
    {
        current?.OnUpdate.OnNext(Unit.Default);
    }

    private void FixedUpdate()
    {
        current?.OnFixedUpdate.OnNext(Unit.Default);
    }
}
