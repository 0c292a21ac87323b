// Stand-in for the UnityThreadHelper plug-in, written from the viewer's calls: CreateThread runs work on a
// background thread; Dispatcher.Dispatch queues work for the main thread, where a helper object runs it in the
// next frame, and returns a task to Wait on. The threads end with the helper object, as with the player.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityThreading;

public class UnityThreadHelper : MonoBehaviour
{
    static UnityThreadHelper instance;
    static readonly Dispatcher dispatcher = new Dispatcher();
    static readonly List<Thread> threads = new List<Thread>();

    public static Dispatcher Dispatcher { get { return dispatcher; } }

    // Call on the main thread: it also makes the helper object that runs the dispatched work.
    public static Thread CreateThread(Action action)
    {
        if (instance == null) instance = new GameObject("[UnityThreadHelper]").AddComponent<UnityThreadHelper>();
        Thread thread = new Thread(() => action());
        thread.IsBackground = true;
        lock (threads) threads.Add(thread);
        thread.Start();
        return thread;
    }

    void Update()
    {
        dispatcher.ProcessTasks();
    }

    // The scene goes (the host quits or a test resets it): its threads and their undone work go too.
    void OnDestroy()
    {
        lock (threads)
        {
            foreach (Thread thread in threads) thread.Abort();
            threads.Clear();
        }
        dispatcher.Clear();
    }
}

namespace UnityThreading
{
    public class Dispatcher
    {
        readonly Queue<Task> queue = new Queue<Task>();

        public Task Dispatch(Action action)
        {
            Task task = new Task(action);
            lock (queue) queue.Enqueue(task);
            return task;
        }

        internal void Clear()
        {
            lock (queue) queue.Clear();
        }

        internal void ProcessTasks()
        {
            while (true)
            {
                Task task;
                lock (queue)
                {
                    if (queue.Count == 0) return;
                    task = queue.Dequeue();
                }
                task.Run();
            }
        }
    }

    public class Task
    {
        readonly Action action;
        readonly ManualResetEvent ended = new ManualResetEvent(false);

        internal Task(Action action) { this.action = action; }

        public bool HasEnded { get { return ended.WaitOne(0); } }

        // Blocks until the main thread has run the work.
        public void Wait() { ended.WaitOne(); }

        internal void Run()
        {
            try { action(); }
            finally { ended.Set(); }
        }
    }
}
