/*
 * Record of one saved work: an id fixed at construction, plus a changeable date-time and
 * completion flag.
 */
using System;

[Serializable]
public class SavedWorkInfo
{
    public SavedWorkInfo(string id, DateTime dateTime, bool completed)
    {
        Id = id;
        DateTime = dateTime;
        Completed = completed;
    }

    public string Id { get; }
    public DateTime DateTime { get; set; }
    public bool Completed { get; set; }
}
