/*
 * One entry of a task's context menu. Its type drives its label and separator flag, and it holds a
 * back-reference to the owning TaskItemDto, which that task's constructor sets.
 */
using SollaTro.Core.Enums.Tasks;

namespace SollaTro.Core.Dto.Content.Tasks
{
    public class TaskItemContextMenuDto : BaseContextMenuDto
    {
        private TypeTaskContextMenuEnum _typeContextMenu;

        public TaskItemDto Item { get; set; }
        public TypeTaskContextMenuEnum TypeContextMenu
        {
            get => _typeContextMenu;
            set
            {
                _typeContextMenu = value;
                ProcessDefault();
            }
        }


        /// <summary>
        /// Runs on every TypeContextMenu assignment. CLEAR_COMPLETED and MOVE_UP set IsSeparator,
        /// but nothing here resets it to false, so an entry retyped from one of them keeps the
        /// separator. A type outside the listed cases leaves Name unchanged. START gets a name
        /// although TaskItemDto's default collection holds no START entry.
        /// </summary>
        private void ProcessDefault()
        {
            switch(TypeContextMenu)
            {
                case TypeTaskContextMenuEnum.START:
                    Name = "Start";
                    break;

                case TypeTaskContextMenuEnum.PAUSE:
                    Name = "Pause";
                    break;

                case TypeTaskContextMenuEnum.RESUME:
                    Name = "Resume";
                    break;

                case TypeTaskContextMenuEnum.CANCEL:
                    Name = "Cancel";
                    break;

                case TypeTaskContextMenuEnum.RETRY:
                    Name = "Retry";
                    break;

                case TypeTaskContextMenuEnum.CLEAR_COMPLETED:
                    IsSeparator = true;
                    Name = "Clear completed";
                    break;

                case TypeTaskContextMenuEnum.CLEAR_FAILED:
                    Name = "Clear failed";
                    break;

                case TypeTaskContextMenuEnum.MOVE_UP:
                    Name = "Move up";
                    IsSeparator = true;
                    break;

                case TypeTaskContextMenuEnum.MOVE_DOWN:
                    Name = "Move down";
                    break;
            }

        }

        public void ActionContextMenu(TaskItemContextMenuDto taskItemContextMenuDto)
        {
        }
    }
}
