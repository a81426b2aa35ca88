/*
 * Sync operation kinds, numbered from Sync = 0 to Sync_Zone = 11; inserting a member shifts every
 * later value.
 */
using System;

namespace SollaTro.Core.Sync.Enum
{
    public enum EnumTypeSync
    {
        Sync,
        Sync_To_Z,
        Dowload_From_S3,
        Delete_From_S3,
        Newfolder_From_S3,
        Zip_From_S3,
        Delete_From_Z,
        Rename_From_Z,
        Sync_To_S3,
        Newfolder_From_Z,
        Kill_Job,
        Sync_Zone,

    }
}
