// The start of the stand-in player: starts the stand-in server (unless GAME_SERVER_URL is set), registers the
// scene and prefab tables, loads the first scene, then runs the commands read from standard input:
//   wait S                 run S seconds of frames
//   call Type.Method [args] call a public method of the first live component of that type (as a wired button does)
//   show                   print the live objects with the text they show
//   quit                   end
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			using (Boot boot = Boot.Start())
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					if (line == "quit") break;
					try { Run(line); }
					catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
				}
				Application.Quit();
				FrameLoop.Step();
			}
			return 0;
		}

		/// <summary>Runs one command of the command loop.</summary>
		public static void Run(string line)
		{
			string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			switch (parts[0])
			{
				case "wait":
					FrameLoop.RunSeconds(float.Parse(parts[1], CultureInfo.InvariantCulture));
					break;
				case "show":
					Console.Write(Show());
					break;
				case "call":
					Console.WriteLine(Call(parts[1], parts.Skip(2).ToArray()));
					break;
				default:
					Console.WriteLine("unknown command: " + parts[0]);
					break;
			}
		}

		/// <summary>Calls a public method of the first live component of a type, with the arguments converted.</summary>
		public static string Call(string target, string[] args)
		{
			int dot = target.LastIndexOf('.');
			string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
			Type type = typeof(GameManager).Assembly.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
			UnityEngine.Object target0 = UnityEngine.Object.FindObjectOfType(type) ?? throw new ArgumentException("no live " + typeName);
			MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
				?? throw new ArgumentException("no method " + target + " for " + args.Length + " arguments");
			ParameterInfo[] ps = method.GetParameters();
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
			object result = method.Invoke(target0, values);
			return "called " + target + (result == null ? "" : " -> " + result);
		}

		static object Convert(string text, Type type)
		{
			if (type.IsEnum) return Enum.Parse(type, text);
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>The live root objects, and under each the path and text of every text it shows.</summary>
		public static string Show()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
			{
				sb.Append(root.name).AppendLine();
				foreach (UnityEngine.UI.Text text in root.GetComponentsInChildren<UnityEngine.UI.Text>())
					if (!string.IsNullOrEmpty(text.text)) sb.Append("  ").Append(Path(text.transform)).Append(": ").Append(text.text).AppendLine();
			}
			return sb.ToString();
		}

		static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
	}
}
