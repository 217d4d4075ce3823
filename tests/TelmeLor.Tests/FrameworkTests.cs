using System;
using System.Collections.Generic;
using System.IO;

using CoreFramework;
using CoreFramework.Json;
using UnityEngine;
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
				AddTransitionInfo(Action.Lock, State.Closed, State.Locked);
			}
		}

		private sealed class NoteSavable : ISavable
		{
			public string m_note;

			public object Serialize()
			{
				return new JsonDictionary { { "Note", m_note } };
			}

			public void Deserialize(object data)
			{
				m_note = data.AsDictionary().GetValue("Note").AsString();
			}
		}

		private abstract class ScoreService : Service
		{
			public override Type GetBaseType()
			{
				return typeof(ScoreService);
			}
		}

		private sealed class LocalScoreService : ScoreService
		{
		}

		private static FSM<DoorFSM> CreateDoor(List<string> calls)
		{
			FSM<DoorFSM> fsm = new FSM<DoorFSM>();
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
			Assert.Equal((int)DoorFSM.State.Open, fsm.GetCurrentState());
		}

		[Fact]
		public void ActionWithoutTransitionFromTheCurrentStateIsIgnored()
		{
			List<string> calls = new List<string>();
			FSM<DoorFSM> fsm = CreateDoor(calls);
			fsm.Start(DoorFSM.State.Open);

			fsm.ExecuteAction(DoorFSM.Action.Lock);

			Assert.Equal(new[] { "start Open" }, calls);
			Assert.Equal((int)DoorFSM.State.Open, fsm.GetCurrentState());
		}

		[Fact]
		public void JsonRoundTripKeepsEveryKindOfValue()
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{ "name", "Hall \"1\"" },
				{ "count", 42L },
				{ "ratio", 0.5 },
				{ "done", true },
				{ "missing", null },
				{ "cells", new List<object> { 1L, "two", false, new Dictionary<string, object> { { "deep", -3L } } } },
				{ "palette", new Dictionary<string, object> { { "colours", new List<object>() } } }
			};

			string json = JsonWrapper.Serialize(data);
			Dictionary<string, object> parsed = json.Deserialize().AsDictionary();

			List<object> cells = parsed["cells"].AsList<object>();
			Assert.Equal(new object[] { "Hall \"1\"", 42L, 0.5, true, null }, new[] { parsed["name"], parsed["count"], parsed["ratio"], parsed["done"], parsed["missing"] });
			Assert.Equal(new object[] { 1L, "two", false }, cells.GetRange(0, 3));
			Assert.Equal(-3L, cells[3].AsDictionary()["deep"]);
			Assert.Empty(parsed["palette"].AsDictionary()["colours"].AsList<object>());
			Assert.Equal(json, JsonWrapper.Serialize(parsed));
		}

		[Fact]
		public void SavedDataIsReadBackByLoadCachedData()
		{
			Host.DataPath = Path.Combine(Path.GetTempPath(), "TelmeLorFramework" + Guid.NewGuid().ToString("N"));
			GlobalDirector.RegisterService<SaveService>();
			NoteSavable saved = new NoteSavable { m_note = "sticker 3" };
			saved.RegisterCaching();
			saved.Save();

			NoteSavable reloaded = new NoteSavable();
			reloaded.RegisterCaching();
			GlobalDirector.Service<SaveService>().LoadCachedData();

			Assert.Equal("sticker 3", reloaded.m_note);
		}

		[Fact]
		public void ServiceIsFoundByItsBaseType()
		{
			GlobalDirector.RegisterService<LocalScoreService>();

			ScoreService service = GlobalDirector.Service<ScoreService>();

			Assert.IsType<LocalScoreService>(service);
			Assert.Same(GlobalDirector.Service<LocalScoreService>(), service);
		}
	}
}
