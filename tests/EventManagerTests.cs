/*
 * Tests the event manager on its own. Listeners of one type hear a post in the order they were
 * added, a listener added during a post first hears the next post, and RemoveAllExceptEvent drops
 * the listeners of every other type. The assembly attribute runs all test classes one at a time,
 * because they share the engine's global objects.
 */
using System.Collections.Generic;
using NorvelixLibrary.EnumList;
using NorvelixLibrary.EventManager;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EventManagerTests
{
    [Fact]
    public void PostReachesListenersInOrderAndRemoveAllExceptKeepsOneType()
    {
        // Clears objects left behind by other tests.
        Engine.Reset();
        GameObject go = new GameObject("Manager");
        EventManager manager = go.AddComponent<EventManager>();
        List<string> calls = new List<string>();

        manager.AddListener(EVENT_TYPE.DATA_SAVE, (type, sender, param) => calls.Add("first " + param + " " + sender.name));
        manager.AddListener(EVENT_TYPE.DATA_SAVE, (type, sender, param) =>
        {
            calls.Add("second " + param);
            // Added while the post runs: it must not break the post, and hears the next one.
            manager.AddListener(EVENT_TYPE.DATA_SAVE, (t, s, p) => calls.Add("late " + p));
        });
        manager.AddListener(EVENT_TYPE.USER_LOAD, (type, sender, param) => calls.Add("user"));

        manager.PostNotification(EVENT_TYPE.DATA_SAVE, manager, 7);
        Assert.Equal(new[] { "first 7 Manager", "second 7" }, calls);

        manager.PostNotification(EVENT_TYPE.DATA_SAVE, manager, 8);
        // The second post appends "first 8", "second 8" and "late 8", which puts "late 8" at index
        // 4. The listener that "second" added during this post has not run yet.
        Assert.Equal("late 8", calls[4]);

        calls.Clear();
        manager.RemoveAllExceptEvent(EVENT_TYPE.USER_LOAD);
        manager.PostNotification(EVENT_TYPE.DATA_SAVE, manager);
        manager.PostNotification(EVENT_TYPE.USER_LOAD, manager);
        Assert.Equal(new[] { "user" }, calls);
    }
}
