// Stand-in for Plugin.Share (Xam.Plugin.Share, not served): the share sheet. Each message shared
// is kept in Shared, so the device screen can show it.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string Url { get; set; }
    }

    public class ShareOptions
    {
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message, ShareOptions options = null);
    }
}

namespace Plugin.Share
{
    public class CrossShare : IShare
    {
        public static CrossShare Current { get; } = new CrossShare();

        public List<ShareMessage> Shared { get; } = new List<ShareMessage>();

        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            Shared.Add(message);
            return Task.FromResult(true);
        }
    }
}
