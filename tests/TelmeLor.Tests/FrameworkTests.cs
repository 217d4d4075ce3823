/*
 * Checks FSM<T> with a door machine: the FSMData constructor declares transitions as action,
 * from-state and to-state, and CreateDoor binds start and end callbacks that record into a list,
 * so the call order can be asserted.
 */
using System.Collections.Generic;

using CoreFramework;
using Xunit;

namespace TelmeLor.Tests
{
	public sealed class FrameworkTests
	{
		private sealed class DoorFSM : FSMData
		{
			public enum State { Closed, Open, Locked }
			public enum Action { Open, Close, Lock }

			public DoorFSM()
			{
				AddTransitionInfo(Action.Open, State.Closed, State.Open);
				AddTransitionInfo(Action.Close, State.Open, State.Closed);
				// Lock has a transition only from Closed, so Lock while Open has none.
				AddTransitionInfo(Action.Lock, State.Closed, State.Locked);
			}
		}

		private static FSM<DoorFSM> CreateDoor(List<string> calls)
		{
			FSM<DoorFSM> fsm = new FSM<DoorFSM>();
			// The middle callback is left null.
			fsm.AddStateBinding(DoorFSM.State.Closed, () => calls.Add("start Closed"), null, () => calls.Add("end Closed"));
			fsm.AddStateBinding(DoorFSM.State.Open, () => calls.Add("start Open"), null, () => calls.Add("end Open"));
			return fsm;
		}

		[Fact]
		public void ActionEndsTheOldStateThenStartsTheNewOne()
		{
			List<string> calls = new List<string>();
			FSM<DoorFSM> fsm = CreateDoor(calls);

			fsm.Start(DoorFSM.State.Closed);
			fsm.ExecuteAction(DoorFSM.Action.Open);

			Assert.Equal(new[] { "start Closed", "end Closed", "start Open" }, calls);
			// GetCurrentState gives an int, hence the cast.
			Assert.Equal((int)DoorFSM.State.Open, fsm.GetCurrentState());
		}

		[Fact]
		public void ActionWithoutTransitionFromTheCurrentStateIsIgnored()
		{
			List<string> calls = new List<string>();
			FSM<DoorFSM> fsm = CreateDoor(calls);
			fsm.Start(DoorFSM.State.Open);

			fsm.ExecuteAction(DoorFSM.Action.Lock);

			// An ignored action ends nothing and starts nothing.
			Assert.Equal(new[] { "start Open" }, calls);
			Assert.Equal((int)DoorFSM.State.Open, fsm.GetCurrentState());
		}
	}
}
