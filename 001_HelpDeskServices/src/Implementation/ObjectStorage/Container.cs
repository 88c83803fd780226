/*
 * Holds a storage container's name with an optional item count and byte size.
 */
namespace HelpDesk.Services.Implementation.ObjectStorage
{
    public class Container
    {
        public string Name { get; set; }
        public int? Count { get; set; }
        public long? Bytes { get; set; }
    }
}
