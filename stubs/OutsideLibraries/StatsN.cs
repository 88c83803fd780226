// Stand-in for the StatsN client: IStatsd.CountAsync, which OnDemandStatsMiddleware calls, sends
// a StatsD counter line ("name:value|c") over UDP.
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace StatsN
{
    public interface IStatsd
    {
        Task CountAsync(string name, long value);
    }

    public class Statsd : IStatsd
    {
        private readonly string _host;
        private readonly int _port;

        public Statsd(string host, int port)
        {
            _host = host;
            _port = port;
        }

        public async Task CountAsync(string name, long value)
        {
            var line = Encoding.ASCII.GetBytes($"{name}:{value}|c");
            using (var client = new UdpClient())
            {
                await client.SendAsync(line, line.Length, _host, _port);
            }
        }
    }
}
