// Stand-in for SRDebugger and its SRF service framework: a small stand-in, not the real thing. There is
// no debug panel: the console service keeps the log lines it hears, the service manager keeps one
// service per type, and SRDebug.Init keeps that the debugger was started.
using System;
using System.Collections.Generic;
using SRDebugger.Services;
using SRF.Service;
using UnityEngine;

namespace SRDebugger
{
    public class Settings
    {
        /// <summary>The debugger's settings; kept across Host.Reset, as a setting.</summary>
        public static Settings Instance { get; } = new Settings();

        /// <summary>Setting SRDEBUGGER_ENABLED (default true; "false" or "0" turns it off).</summary>
        public bool IsEnabled { get; set; } = ReadEnabled(Environment.GetEnvironmentVariable("SRDEBUGGER_ENABLED"));

        static bool ReadEnabled(string text)
        {
            return text == null || !(text == "0" || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace SRDebugger.Internal
{
    // AutoInitialize imports this namespace; the stand-in needs nothing in it but a type to make it exist.
    internal static class Placeholder
    {
    }
}

namespace SRDebugger.Services
{
    public interface IConsoleService
    {
        /// <summary>The log lines heard since the service was made: "message", or "Warning: message" and so on.</summary>
        IReadOnlyList<string> Lines { get; }
    }

    public class LogConsoleService : IConsoleService, IDisposable
    {
        readonly List<string> lines = new List<string>();

        public LogConsoleService()
        {
            Application.logMessageReceived += OnLogMessage;
        }

        public IReadOnlyList<string> Lines => lines;

        void OnLogMessage(string condition, string stackTrace, LogType type)
        {
            lines.Add(type == LogType.Log ? condition : type + ": " + condition);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLogMessage;
        }
    }
}

namespace SRF.Service
{
    public static class SRServiceManager
    {
        static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>
        {
            { typeof(IConsoleService), typeof(LogConsoleService) }
        };
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        static SRServiceManager()
        {
            Host.Resetting += () =>
            {
                foreach (object service in services.Values)
                {
                    (service as IDisposable)?.Dispose();
                }
                services.Clear();
            };
        }

        public static T GetService<T>() where T : class
        {
            if (!services.TryGetValue(typeof(T), out object service))
            {
                Type type = implementations.TryGetValue(typeof(T), out Type implementation) ? implementation : typeof(T);
                service = Activator.CreateInstance(type);
                services.Add(typeof(T), service);
            }
            return (T)service;
        }
    }
}

public static class SRDebug
{
    static SRDebug()
    {
        Host.Resetting += () =>
        {
            IsInitialized = false;
            Console = null;
        };
    }

    public static bool IsInitialized { get; private set; }

    /// <summary>The console service the debugger took when it started.</summary>
    public static IConsoleService Console { get; private set; }

    public static void Init()
    {
        if (IsInitialized)
        {
            return;
        }
        Console = SRServiceManager.GetService<IConsoleService>();
        IsInitialized = true;
        Debug.Log("SRDebugger initialized");
    }
}
