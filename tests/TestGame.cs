using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a clean engine, a fresh PlayerPrefs file and the game's statics as they
/// were before any test ran (Unity starts every play session that way).
/// </summary>
public abstract class TestGame
{
    static readonly List<(FieldInfo field, object value)> statics = new List<(FieldInfo, object)>();

    static TestGame()
    {
        foreach (Assembly a in new[] { typeof(XGlobal).Assembly, typeof(JSONObject).Assembly })
        {
            foreach (System.Type t in a.GetTypes())
            {
                if (t.IsGenericTypeDefinition) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly && !f.Name.Contains("<")) statics.Add((f, f.GetValue(null)));
                }
            }
        }
    }

    protected TestGame()
    {
        Host.Reset();
        foreach ((FieldInfo field, object value) in statics)
        {
            bool collection = value is IList && !(value is System.Array) || value is IDictionary;
            field.SetValue(null, collection ? System.Activator.CreateInstance(value.GetType()) : value);
        }
        string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N") + ".json");
        System.Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
    }
}
