// Stands in for the TelvelixGrowTool analytics SDK: events are recorded in Facade.Events and
// written one line each to standard output. Nothing is sent over the network.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelvelixGrowTool
{
	/// <summary>One tracked event: its name, its properties (null when none) and the flag.</summary>
	public class TrackedEvent
	{
		public string Name;
		public Dictionary<string, object> Properties;
		public bool Flag;
	}

	public static class Facade
	{
		/// <summary>Every event tracked so far; callers may read and clear it.</summary>
		public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();

		public static void TrackEvent(string eventName, bool flag)
		{
			TrackEvent(eventName, null, flag);
		}

		public static void TrackEvent(string eventName, Dictionary<string, object> properties, bool flag)
		{
			Events.Add(new TrackedEvent { Name = eventName, Properties = properties, Flag = flag });
			string props = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
			Console.WriteLine("analytics: " + eventName + props + " flag=" + flag);
		}
	}
}
