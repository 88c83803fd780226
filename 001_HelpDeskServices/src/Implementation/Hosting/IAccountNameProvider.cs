/*
 * Supplies the account name that the current work is scoped to.
 */
namespace HelpDesk.Services.Implementation.Hosting
{
    public interface IAccountNameProvider
    {
        string AccountName { get; }
    }
}
