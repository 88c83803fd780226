// Stand-in for the project-tracking server whose REST API the help desk portal reads and writes.
// The real server can't be had here: this small server keeps the entities in memory, seeded from
// data.json, evaluates the query language the portal sends and keeps what it is sent. It also
// serves the Swift object storage calls of the on-demand hosting. See the README.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace TrackerServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = Create(args, Path.Combine(AppContext.BaseDirectory, "data.json"));
            app.Run(app.Configuration["urls"] ?? "http://127.0.0.1:5100");
        }

        public static WebApplication Create(string[] args, string dataFile)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSingleton(new Tracker(new Store(dataFile)));
            var app = builder.Build();
            app.Run(app.Services.GetRequiredService<Tracker>().Handle);
            return app;
        }
    }
}
