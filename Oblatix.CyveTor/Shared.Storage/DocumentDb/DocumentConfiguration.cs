/*
 * Entry point for building a document configuration of a given type, which starts with the type's
 * name as its collection and with no id.
 */
namespace Shared.Storage.DocumentDb
{
    public static class DocumentConfiguration
    {
        public static DocumentConfiguration<T> Create<T>()
        {
            return new DocumentConfiguration<T>();
        }
    }
}
