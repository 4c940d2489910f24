using System;
using UnityEngine;

/// <summary>
/// Builds an object's children as its art holds them, from its layout table "Layout/&lt;name&gt;" (if any):
/// one child path a line, after ":" the type of a component that the child carries, and "off" for a
/// hidden child.
/// </summary>
public static class SceneLayout
{
    public static void Load(Transform root, string name)
    {
        foreach (string[] row in new ConfigOperator().ReadTextTable(ResourceManager.Singleton.LoadTextFile("Layout/" + name), new[] { "\t", " " }))
        {
            string[] parts = row[0].Split(':');
            Transform child = root.Find(parts[0]);
            if (parts.Length > 1)
            {
                child.gameObject.AddComponent(Type.GetType(parts[1]) ?? typeof(UIWidget).Assembly.GetType(parts[1], true));
            }
            child.gameObject.SetActive(row.Length == 1);
        }
    }
}
