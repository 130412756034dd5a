namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository
    {
        // Version numbers that no step in the tree holds. MakeDBChanges calls every number from
        // the stored version up, so each of these changes nothing and lets the version advance.
        public bool UpdateToVersion84() { return true; }
        public bool UpdateToVersion85() { return true; }
        public bool UpdateToVersion86() { return true; }
        public bool UpdateToVersion87() { return true; }
        public bool UpdateToVersion88() { return true; }
        public bool UpdateToVersion89() { return true; }
        public bool UpdateToVersion90() { return true; }
        public bool UpdateToVersion91() { return true; }
        public bool UpdateToVersion92() { return true; }
        public bool UpdateToVersion93() { return true; }
        public bool UpdateToVersion140() { return true; }
        public bool UpdateToVersion141() { return true; }
        public bool UpdateToVersion142() { return true; }
        public bool UpdateToVersion143() { return true; }
        public bool UpdateToVersion432() { return true; }
        public bool UpdateToVersion433() { return true; }
        public bool UpdateToVersion509() { return true; }
        public bool UpdateToVersion510() { return true; }
        public bool UpdateToVersion511() { return true; }
        public bool UpdateToVersion512() { return true; }
        public bool UpdateToVersion513() { return true; }
        public bool UpdateToVersion514() { return true; }
        public bool UpdateToVersion515() { return true; }
        public bool UpdateToVersion516() { return true; }
    }
}
