/*
 * One server record, holding network and management addresses, remote access endpoints and
 * credentials, GPU and boot flags, rental and usage state, and audit fields. Several ports start
 * from preset defaults and UsingUser starts as "Not used". Clone returns a copy that can be edited
 * apart from the original, and ToString gives a short bracketed summary.
 */
using System;

namespace SollaTro.Core.Entity.Server
{
    public class VMServer
    {
        public int Id { get; set; }
        public int VmMasterId { get; set; }
        public string Name { get; set; }
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }
        public string MacAddress2 { get; set; }
        public string MacAddress3 { get; set; }
        public string RaspiAddress { get; set; }
        public string BmcAddress { get; set; }
        public string BmcBackupAddress { get; set; }
        public string BmcMacAddress { get; set; }
        public string BmcBackupMacAddress { get; set; }
        public string RemoteAddress { get; set; }
        /// <summary>
        /// RemotePort and LocalPort both default to 3389, and LocalBootPort to 3387, whenever a
        /// record is built without explicit values.
        /// </summary>
        public int RemotePort { get; set; } = 3389;
        public int LocalPort { get; set; } = 3389;
        public int LocalBootPort { get; set; } = 3387;
        public string RemoteUser { get; set; }
        public string RemotePassword { get; set; }
        /// <summary>
        /// Defaults to 22 unless it is set.
        /// </summary>
        public int SshPort { get; set; } = 22;
        public string GpuConfigPath { get; set; }
        public string BackupRemoteAddress { get; set; }
        public int BackupRemotePort { get; set; }
        public string LeasedLineAddress { get; set; }
        public int LeasedLinePort { get; set; }
        public string VpnAddress { get; set; }
        public int VpnPort { get; set; }
        public bool Available { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Comment { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// BmcActived and BmcActivated, below, are separate properties; setting one leaves the
        /// other unchanged.
        /// </summary>
        public bool BmcActived { get; set; }
        public bool IsGPU { get; set; }
        public bool IsGPUConfigEnabled { get; set; }
        public DateTime CreatedAt { get; set; }
        public string CreatedBy { get; set; }
        public DateTime LastModifiedAt { get; set; }
        public string LastModifiedBy { get; set; }
        public bool Booting { get; set; }
        public bool BmcActivated { get; set; }
        public string PackId { get; set; }
        public int PackType { get; set; }
        public int RentalMainboardId { get; set; }
        public string UsingId { get; set; }
        /// <summary>
        /// Starts as the text "Not used" rather than null. IsNotUsed is a separate flag and does
        /// not follow this value.
        /// </summary>
        public string UsingUser { get; set; } = "Not used";
        public bool IsNotUsed { get; set; }
        public string MotherBoard { get; set; }
        public int ServerStatus { get; set; }
        public string ServerPosition { get; set; }
        public string ServerButton { get; set; }
        public string ServerNote { get; set; }
        public string SwitchPort { get; set; }
        public bool UbuntuSupport { get; set; }
        public bool IsPoolServer { get; set; }
        public bool IsServiceServer { get; set; }
        public bool ReadyForBoot { get; set; }
        public int VmComandCode { get; set; }
        public int OSSupport { get; set; }
        public int OperatingSystem { get; set; }
        public int FixedRental { get; set; }
        public int FixedMac { get; set; }
        public int Priority { get; set; }
        public bool IsMenuBootError { get; set; }
        public bool IsNVLinkSupport { get; set; }
        public bool IsOnline { get; set; }
        public bool DeleteServerAfterShutdown { get; set; }
        public bool DisabledV25 { get; set; }
        public string V25IpAddress { get; set; }
        public string VmBootVersion { get; set; }
        public string GpuCode { get; set; }

        /// <summary>
        /// MemberwiseClone makes a field-by-field copy. Every property here is a value type or a
        /// string, so the copy shares no mutable state with the original. The copy is returned as
        /// object, so callers cast it back to VMServer.
        /// </summary>
        public object Clone() => this.MemberwiseClone();

        /// <summary>
        /// Null members print as empty text: Id 5, Name "A", and a null IpAddress and MacAddress
        /// give "[5,A,,]".
        /// </summary>
        public override string ToString() => $"[{Id},{Name},{IpAddress},{MacAddress}]";
    }
}
