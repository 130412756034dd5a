/*
 * Contract that reads a file as bytes and saves bytes to a file on a share, after an Init taking a
 * user id and a service endpoint.
 */
namespace TaxDeed.Domain.Repositories
{
    public interface IImageManagementRepository
    {
        byte[] GetFile(string file);
        void SaveFile(string share, string file, byte[] ba);
        void Init(long loggedinUserId, string serviceEndPoint);
    }
}
