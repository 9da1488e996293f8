namespace Oblatix.CyveTor.Shared.ObjectBuilding
{
    public interface IObjectBuilder
    {
        /// <summary>Builds a new <typeparamref name="T"/>, its constructor served by the container and by the given parameters.</summary>
        T Build<T>(params ConstructorParameter[] parameters) where T : class;
    }
}
