using System;
using UnityEngine;

/// <summary>
/// Builds a scene object's children as its art holds them, from a layout table: one child path a
/// line, after ":" the type of a component that the child carries, and "off" for a hidden child.
/// </summary>
public static class SceneLayout
{
    public static void Load(string name, string table)
    {
        Transform root = GameObject.Find(name).transform;
        foreach (string[] row in new ConfigOperator().ReadTextTable(ResourceManager.Singleton.LoadTextFile(table), new[] { "\t", " " }))
        {
            string[] parts = row[0].Split(':');
            Transform child = root.Find(parts[0]);
            if (parts.Length > 1)
            {
                child.gameObject.AddComponent(Type.GetType(parts[1]));
            }
            child.gameObject.SetActive(row.Length == 1);
        }
    }
}
