/*
 * Field attribute that holds a scene file path given where the field is declared.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SceneFilePathAttribute : Attribute
{
    public readonly string Path;

    public SceneFilePathAttribute(string path)
    {
        Path = path;
    }
}
