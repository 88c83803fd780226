/*
 * A base record with an Id and a Name; RequestBase builds on it.
 */
namespace HelpDesk.Services.Dto
{
    public class General : IdHolder
    {
        public string Name { get; set; }
    }
}
