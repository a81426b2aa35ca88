/*
 * Carries one support document: its type, team and status, its description, reason and instruction
 * texts, who created or changed it and when, and a set of optional Con values that stay null when
 * unset.
 */
using SollaTro.Core.Enums.SupportPanel;
using System;
namespace SollaTro.Core.Entity.SupportPanel
{
    public class DocumentEntity
    {
        public int Id { set; get; }
        public string Name { set; get; }
        public DocumentTypeEnum TypeObject { set; get; }
        public SupportTeamEnum TypeSupport { set; get; }
        public DocumentStatusEnum Status { set; get; }
        public string Description { set; get; }
        public string Reason { set; get; }
        public string Instruction { set; get; }
        public DateTime? CreatedAt { set; get; }
        public DateTime? UpdatedAt { set; get; }
        public string CreatedBy { set; get; }
        public string UpdatedBy { set; get; }
        public bool? ConIpLocal { set; get; }
        public bool? ConRdpWan { set; get; }
        public bool? ConImageExist { set; get; }
        public int? ConMenuBoot { set; get; }
        public int? ConDuration { set; get; }
        public int? ConStatusMachine { set; get; }
    }
}
