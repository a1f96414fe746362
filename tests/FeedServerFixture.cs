using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The feed proxy is one setting for the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the feed stand-in once, in-process on a free loopback port, and points the apps' web
/// requests at it through WebRequest.DefaultWebProxy, as http_proxy does for the examples.
/// </summary>
public static class Feeds
{
    static readonly Lazy<string> Url = new Lazy<string>(() =>
    {
        var app = FeedServer.FeedServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
        app.StartAsync().GetAwaiter().GetResult();
        return app.Urls.First();
    });

    public static void Use()
    {
        WebRequest.DefaultWebProxy = new WebProxy(Url.Value);
    }

    /// <summary>
    /// Points requests at a loopback port where nothing listens, so every request fails.
    /// </summary>
    public static void UseNone()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    /// <summary>
    /// Runs the action and waits until the source has raised PropertyChanged for every name.
    /// </summary>
    public static void WaitFor(INotifyPropertyChanged source, Action action, params string[] names)
    {
        var pending = new HashSet<string>(names);
        var done = new ManualResetEventSlim();
        PropertyChangedEventHandler handler = (sender, e) =>
        {
            lock (pending)
            {
                if (pending.Remove(e.PropertyName) && pending.Count == 0)
                {
                    done.Set();
                }
            }
        };
        source.PropertyChanged += handler;
        try
        {
            action();
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no answer for " + string.Join(", ", pending));
        }
        finally
        {
            source.PropertyChanged -= handler;
        }
    }
}
