// Stand-in for AppMetrica (Yandex AppMetrica plugin): prints each reported event and error and keeps them in a list.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The activation settings handed to OnActivation handlers.
/// </summary>
public class YandexAppMetricaConfig
{
}

public class AppMetrica
{
    /// <summary>
    /// One reported event or error: its name and its attributes as JSON.
    /// </summary>
    public class Report
    {
        public string Name;

        public string Json;
    }

    /// <summary>
    /// Everything reported, in order; tests read and clear it.
    /// </summary>
    public static readonly List<Report> Reports = new List<Report>();

    private static readonly AppMetrica instance = new AppMetrica();

    private static readonly YandexAppMetricaConfig config = new YandexAppMetricaConfig();

    public static AppMetrica Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// The stand-in is active from the start, so a handler added runs at once.
    /// </summary>
    public event Action<YandexAppMetricaConfig> OnActivation
    {
        add
        {
            if (value != null)
            {
                value(config);
            }
        }
        remove
        {
        }
    }

    public void ReportEvent(string message, Dictionary<string, object> parameters)
    {
        Add(message, JsonConvert.SerializeObject(parameters ?? new Dictionary<string, object>()), false);
    }

    public void ReportError(string condition, string stackTrace)
    {
        Add(condition, JsonConvert.SerializeObject(stackTrace), true);
    }

    private static void Add(string name, string json, bool isError)
    {
        Report report = new Report();
        report.Name = name;
        report.Json = json;
        lock (Reports)
        {
            Reports.Add(report);
        }
        Console.WriteLine("AppMetrica: " + (isError ? "error " : "") + name + " " + json);
    }
}
