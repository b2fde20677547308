/*
 * Replays a text script as one synthetic touch. ScriptPlayer turns each script line into a command
 * iterator, chains them in BuildPlayer, and advances the chain one step per UpdateState call,
 * passing any TouchData it produces to a callback. The device steps the script each frame unless
 * paused and raises those touches as input. It keeps the last batch so StopScript can queue Ended
 * touches for anything still down. Disabling the device is deferred until the end of an
 * UpdateState call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class InputDeviceAutoPlayer : TouchController.InputDevice
{
	public const int DefaultTouchUid = 1500;

	private class ScriptPlayer
	{
		IEnumerator m_commands;
		/// <summary>
		/// Screen position of the last reported touch. Infinity in x means no touch is down, and
		/// UpdateState sets that value after an Ended touch.
		/// </summary>
		Vector2 m_lastPosition = new Vector2(float.PositiveInfinity, float.PositiveInfinity);

		static Vector2 WorldToScreen (Vector2 worldPos)
		{
			return MathUtils.V2FromV3(Camera.main.WorldToScreenPoint(new Vector3(worldPos.x, worldPos.y, Camera.main.nearClipPlane)));
		}

		public bool Parse (string text)
		{
			var lines = text.Split(new [] { '\n', '\r' });
			// Parses ';'-separated floats with the invariant culture, so "1;2;0.5" gives [1, 2,
			// 0.5].
			Func<string, float[]> vector2Parse = str => {
				var strs = str.Split(new [] { ';' });
				var floats = new float[strs.Length];
				for (int i = 0; i < floats.Length; i++) 
				{
					floats[i] = float.Parse(strs[i], System.Globalization.CultureInfo.InvariantCulture);
				}
				return floats;
			};

			var playerCommands = new List<IEnumerator>();
			foreach (var line in lines) {
				if (string.IsNullOrEmpty(line) || line.StartsWith("//")) {
					continue;
				}
				// The first word is not read. The second names the command and the third holds its
				// arguments, so "x move_to 1;2;0.5" becomes Command_MoveTo((1,2), 0.5). Unknown
				// command names add nothing.
				var cmdParts = line.Split(new [] { ' ' });
				if (cmdParts.Length < 2) {
					Debug.LogWarning(Logs.Fmt("bad script line '{0}'", line));
				} else try {
					var command = cmdParts[1];
					if (command == "move_to") {
						var pos = vector2Parse(cmdParts[2]);
						playerCommands.Add(Command_MoveTo(new Vector2(pos[0], pos[1]), pos[2]));
					}
					else if (command == "began") {
						var pos = vector2Parse(cmdParts[2]);
						playerCommands.Add(Command_Began(new Vector2(pos[0], pos[1])));
					}
					else if (command == "ended")	
					{
						playerCommands.Add(Command_Ended());
					}
					else if (command == "wait")	
					{
						var time = vector2Parse(cmdParts[2]);
						playerCommands.Add(Command_Wait(time[0]));
					}
				} catch (IndexOutOfRangeException) {
					Debug.LogWarning(Logs.Fmt("bad script line '{0}'", line));
				}
			}

			// Command bodies first run when BuildPlayer reaches them, not here, so each one reads
			// m_lastPosition as the commands before it left it.
			m_commands = BuildPlayer(playerCommands);

			return true;
		}

		IEnumerator Command_MoveTo(Vector2 pos, float time)
		{
			// With no touch down, move_to does not glide: it jumps to the target, reporting a
			// touch with default State and then an Updated one.
			if (m_lastPosition.x == float.PositiveInfinity) {
				Debug.Log("Began");
				yield return new TouchData {
					Position = WorldToScreen(pos),
					Uid = DefaultTouchUid,
					DeltaPosition = Vector2.zero
				};
				yield return new TouchData {
					Position = WorldToScreen(pos),
					Uid = DefaultTouchUid,
					DeltaPosition = Vector2.zero,
					State = TouchState.Updated
				};
			}
			else {
				float t = time;
				var startPos = m_lastPosition;
				do
				{
					t -= Time.deltaTime;
					if (t < 0) {
						t = 0;
					}
					// t counts down by frame time and the lerp fraction is 1 - t/time. Time 1 with
					// 0.25 s frames gives 0.25, 0.5, 0.75 and 1 over four steps, and time 0
					// reaches the target in one step.
					Vector2 newPos = Vector2.Lerp(startPos, WorldToScreen(pos), time > 0 ? 1 - t / time : 1);
					yield return new TouchData {
						Position = newPos,
						DeltaPosition = newPos - m_lastPosition,
						Uid = DefaultTouchUid,
						State = TouchState.Updated
					};
				} while (t > 0);
			}
		}

		IEnumerator Command_Began (Vector2 pos)
		{
			yield return new TouchData {
				Position = WorldToScreen(pos),
				DeltaPosition = Vector2.zero,
				Uid = DefaultTouchUid
			};
		}

		IEnumerator Command_Ended ()
		{
			yield return new TouchData {
				Position = m_lastPosition,
				DeltaPosition = Vector2.zero,
				Uid = DefaultTouchUid,
				State = TouchState.Ended
			};
		}

		IEnumerator Command_Wait (float time)
		{
			float t = time;
			while (t > 0) {
				t -= Time.deltaTime;
				// Yields null when nothing is down, which UpdateState skips while still counting
				// the step; otherwise the held touch is repeated as Updated.
				yield return m_lastPosition.x == float.PositiveInfinity ? null : new TouchData {
					Position = m_lastPosition,
					DeltaPosition = Vector2.zero,
					Uid = DefaultTouchUid,
					State = TouchState.Updated
				};
			}
		}

		IEnumerator BuildPlayer (List<IEnumerator> commands)
		{
			while (commands.Count > 0) {
				var command = commands[0];
				while (command.MoveNext()) {
					yield return command.Current as TouchData;
				}
				commands.RemoveAt(0);
			}
		}

		public bool UpdateState (Action<TouchData[]> inputCallback)
		{
			if (!m_commands.MoveNext()) {
				// end of commands
				return false;
			}
			var td = m_commands.Current as TouchData;
			if (td != null) {
				m_lastPosition = td.State == TouchState.Ended ? new Vector2(float.PositiveInfinity, float.PositiveInfinity) : td.Position;
				inputCallback(new TouchData[] {td});
			}
			return true;
		}
	}

	/// <summary>
	/// Script Player that move mouse cursor to specified positions in time
	/// Format of each line in script text: "$Player.MouseCursor move_to x;y;time"
	/// </summary>
	ScriptPlayer m_script;
	System.Action m_callback;
	bool m_isPaused;
	List<TouchData> m_lastTouches;
	List<TouchData> m_forcedTouches;
	bool m_forceToDisable = false;

	public InputDeviceAutoPlayer ()
	{
	}

	/// <summary>Called each frame to apply staged commands</summary>
	public override void UpdateState ()
	{
		// The script step may call StopScript, whose queued Ended touches and disable request are
		// then handled below in this same call.
		if (m_script != null && !m_isPaused) {
			if (!m_script.UpdateState(touches => {
				m_lastTouches = new List<TouchData>(touches);
				RaiseInput(touches);
			})) {
				StopScript();
			}
		}
		if (m_forcedTouches != null) {
			if (m_forcedTouches.Count > 0) {
				RaiseInput(m_forcedTouches.ToArray());
			}
			m_forcedTouches = null;
		}
		if (m_forceToDisable) {
			m_forceToDisable = false;
			base.IsEnabled = false;
		}
	}

	public void PlayScript (string scriptText, Action stoppedCallback)
	{
		m_isPaused = false;
		m_forceToDisable = false;
		m_script = new ScriptPlayer();
		m_script.Parse(scriptText);
		m_callback = stoppedCallback;
		base.IsEnabled = true;
	}

	public void StopScript ()
	{
		if (m_lastTouches != null) {
			m_forcedTouches = new List<TouchData>();
			foreach(var td in m_lastTouches) {
				if (td.State == TouchState.Began || td.State == TouchState.Updated) {
					var newTd = new TouchData();
					newTd.State = TouchState.Ended;
					newTd.Uid = td.Uid;
					newTd.DeltaPosition = Vector2.zero;
					newTd.Position = td.Position;
					m_forcedTouches.Add(newTd);
				}
			}
		}
		m_script = null;
		var callback = m_callback;
		m_callback = null;
		if (callback != null) {
			callback();
		}
		
		// Defer disablation of the device to do modify after iteration through IInputListeners are done 
		m_forceToDisable = true;
	}

	public void PauseScript (bool pause)
	{
		m_isPaused = pause;
	}
}
