namespace Oblatix.CyveTor.Common.Servers.Repositories
{
    /// <summary>
    /// Protects a password that a timeline keeps in its source address: <see cref="E"/> encrypts, <see cref="D"/> decrypts.
    /// </summary>
    public interface IPE
    {
        string E(string text);

        string D(string text);
    }
}
