// Stand-in for the Amplitude analytics SDK (global class Amplitude): prints each call to stdout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>Analytics client; works without init and prints one line per call.</summary>
public class Amplitude
{
    static Amplitude instance;

    public static Amplitude Instance => instance ??= new Amplitude();

    public bool logging = true;

    public void init(string apiKey) => Print("init " + apiKey);

    public void setOptOut(bool enabled) => Print("setOptOut " + (enabled ? "true" : "false"));

    public void logEvent(string evt) => Print("logEvent " + evt);

    public void logEvent(string evt, IDictionary<string, object> properties) => Print("logEvent " + evt + " " + Format(properties));

    public void setUserProperties(IDictionary<string, object> properties) => Print("setUserProperties " + Format(properties));

    static string Format(IDictionary<string, object> props)
        => props == null ? "{}" : "{" + string.Join(", ", props.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";

    static void Print(string line) => Console.WriteLine("[Amplitude] " + line);
}
