/*
 * Reads and writes raw file bytes on disk. Writes go through ResolveInShare, which turns a share
 * folder and a relative file name into a full path and refuses any path that ends up outside that
 * folder. Reads take the given path as is and return null instead of throwing when the path is
 * blank or missing.
 */
using System;
using System.Data.Entity.Core.Objects;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;
using System.IO;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ImageManagementRepository : IImageManagementRepository
    {
        private IDBContext _dbContext;
        private long _loggedinUserId;
        private string _imageservice_endpoint_address = "";
        public ImageManagementRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }

        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        public void Init(long loggedinUserId, string serviceEndPoint)
        {
            this._loggedinUserId = loggedinUserId;
            _imageservice_endpoint_address = serviceEndPoint;
        }

        /// <summary>
        /// Returns null for a null, empty or whitespace-only path and for a path with no existing
        /// file; otherwise it returns the whole file.
        /// </summary>
        public byte[] GetFile(string file)
        {
            if ((file??"").Trim() == "")
            {
                return null;
            }
            if (File.Exists(file) == true)
            {
                return File.ReadAllBytes(file);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates any missing folders first, so a null byte array still leaves the directory in
        /// place but writes no file.
        /// </summary>
        public void SaveFile(string share, string file, byte[] ba)
        {
            string target = ResolveInShare(share, file);
            var fil = new System.IO.FileInfo(target);
            if (fil.Directory.Exists == false)
            {
                Directory.CreateDirectory(fil.DirectoryName);
            }
            if (ba != null)
            {
                File.WriteAllBytes(target, ba);
            }
        }

        private static string ResolveInShare(string share, string file)
        {
            // A null or empty share resolves to the current directory. Adding a trailing separator
            // makes the prefix test match a whole folder, so for a root of C:\img\ a resolved path
            // in C:\img2\a.png is rejected.
            string root = Path.GetFullPath(string.IsNullOrEmpty(share) ? "." : share);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // GetFullPath collapses ".." segments. For example, with share C:\img, file a\b.png
            // gives C:\img\a\b.png, while ..\b.png resolves to C:\b.png and throws.
            string full = Path.GetFullPath(root + file);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The file path is outside of the share folder.");
            }
            return full;
        }


    }
}
