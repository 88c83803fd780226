/*
 * Wraps a value of type T under a property named Items.
 */
namespace HelpDesk.Services.Dto
{
    public class ItemsContainer<T>
    {
        public T Items { get; set; }
    }
}
