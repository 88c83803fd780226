namespace HelpDesk.Services.Interfaces
{
    /// <summary>
    /// Configs kept by account name.
    /// </summary>
    public interface IConfigCache
    {
        IHelpDeskConfig Get(string accountName);
        void Set(string accountName, IHelpDeskConfig config);
    }
}
