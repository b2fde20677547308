// Stand-in for CUDLR (proletariatgames, remote debug console): Server serves a small HTTP console on localhost at its Port (55055, or CUDLR_PORT); a command sent to it runs its [Command] static method (on the main thread through QueuedCommand) and the console's log comes back.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace CUDLR
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public string m_command;
        public string m_help;
        public bool m_runOnMainThread;
        public MethodInfo m_method;

        public CommandAttribute(string cmd, string help, bool runOnMainThread = true)
        {
            m_command = cmd;
            m_help = help;
            m_runOnMainThread = runOnMainThread;
        }
    }

    public static class Console
    {
        private static readonly object s_lock = new object();
        private static readonly Queue<QueuedCommand> s_queue = new Queue<QueuedCommand>();
        private static readonly StringBuilder s_output = new StringBuilder();
        private static Dictionary<string, CommandAttribute> s_commands;
        private static int s_queued;
        private static int s_done;

        public static int OutputLength
        {
            get { lock (s_lock) { return s_output.Length; } }
        }

        public static void Log(string text)
        {
            lock (s_lock)
            {
                s_output.AppendLine(text);
            }
        }

        public static string Output(int from)
        {
            lock (s_lock)
            {
                return s_output.ToString(from, s_output.Length - from);
            }
        }

        // Runs a command line; a main-thread command is queued for Update, and the caller waits for it up to the timeout.
        public static void Run(string line, int timeoutMs = 0)
        {
            Log("> " + line);
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            CommandAttribute command;
            if (words.Length == 0 || !Commands().TryGetValue(words[0], out command))
            {
                Log("Command not found: " + line.Trim() + " (try help)");
                return;
            }
            string[] args = new string[words.Length - 1];
            Array.Copy(words, 1, args, 0, args.Length);
            if (!command.m_runOnMainThread)
            {
                Execute(command, args);
                return;
            }
            lock (s_lock)
            {
                s_queue.Enqueue(new QueuedCommand { command = command, args = args });
                int ticket = ++s_queued;
                // Waits only when timeoutMs is positive, until Update has run this ticket or the
                // wait times out, and a command that times out stays queued to run later. Upstream
                // CUDLR's /console/run instead returns at once, and its page polls /console/out
                // for the output.
                while (s_done < ticket && timeoutMs > 0 && Monitor.Wait(s_lock, timeoutMs))
                {
                }
            }
        }

        public static void Update()
        {
            while (true)
            {
                QueuedCommand next;
                lock (s_lock)
                {
                    if (s_queue.Count == 0)
                    {
                        return;
                    }
                    next = s_queue.Dequeue();
                }
                Execute(next.command, next.args);
                lock (s_lock)
                {
                    s_done++;
                    Monitor.PulseAll(s_lock);
                }
            }
        }

        private static void Execute(CommandAttribute command, string[] args)
        {
            try
            {
                if (command.m_method == null)
                {
                    foreach (CommandAttribute c in Commands().Values)
                    {
                        Log(c.m_command + ": " + c.m_help);
                    }
                }
                else
                {
                    int logged = EngineHost.Log.Count;
                    command.m_method.Invoke(null, command.m_method.GetParameters().Length == 0 ? null : new object[] { args });
                    for (int i = logged; i < EngineHost.Log.Count; i++)
                    {
                        Log(EngineHost.Log[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Log("Command " + command.m_command + " failed: " + (e.InnerException ?? e).Message);
            }
        }

        private static Dictionary<string, CommandAttribute> Commands()
        {
            lock (s_lock)
            {
                if (s_commands == null)
                {
                    s_commands = new Dictionary<string, CommandAttribute>();
                    s_commands["help"] = new CommandAttribute("help", "lists the commands", false);
                    string game = typeof(CommandAttribute).Assembly.GetName().Name;
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (assembly.GetName().Name != game && Array.TrueForAll(assembly.GetReferencedAssemblies(), a => a.Name != game))
                        {
                            continue;
                        }
                        Type[] types;
                        try
                        {
                            types = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            types = Array.FindAll(e.Types, t => t != null);
                        }
                        foreach (Type type in types)
                        {
                            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                            {
                                foreach (CommandAttribute attribute in method.GetCustomAttributes(typeof(CommandAttribute), false))
                                {
                                    attribute.m_method = method;
                                    s_commands[attribute.m_command] = attribute;
                                }
                            }
                        }
                    }
                }
                return s_commands;
            }
        }
    }

    public class Server : MonoBehaviour
    {
        private const string ConsolePage = "<html><body><h3>CUDLR console</h3><form onsubmit=\"fetch('/console/run?command='+encodeURIComponent(c.value)).then(r=>r.text()).then(t=>o.textContent+=t);c.value='';return false\"><input id=c size=60></form><pre id=o></pre></body></html>";

        // Upstream's default port; the environment variable CUDLR_PORT sets another.
        public int Port = int.TryParse(Environment.GetEnvironmentVariable("CUDLR_PORT"), out int port) ? port : 55055;

        private HttpListener m_listener;

        private void Start()
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://localhost:" + Port + "/");
            m_listener.Start();
            m_listener.BeginGetContext(OnRequest, m_listener);
            EngineHost.ResetHooks += OnDestroy;
        }

        private void Update()
        {
            Console.Update();
        }

        // Also when the engine is reset, which destroys no object one by one.
        private void OnDestroy()
        {
            EngineHost.ResetHooks -= OnDestroy;
            if (m_listener != null)
            {
                m_listener.Close();
                m_listener = null;
            }
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListener listener = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, listener);
            }
            catch (Exception)
            {
                return;
            }
            string reply = ConsolePage;
            string path = context.Request.Url.AbsolutePath;
            if (path == "/console/run")
            {
                int from = Console.OutputLength;
                try
                {
                    Console.Run(context.Request.QueryString["command"] ?? string.Empty, 5000);
                }
                catch (Exception e)
                {
                    Console.Log("Console failed: " + e.Message);
                }
                reply = Console.Output(from);
            }
            else if (path == "/console/out")
            {
                reply = Console.Output(0);
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = path == "/" ? "text/html" : "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
