using System;
using System.Linq;

internal sealed class FolderDragDropHandler : IDragController
{
    public void StartDrag(IDragSource anArg)
    {
        // One selected item is dragged on its own. Several items are wrapped in a typed list, and
        // no selection leaves the drag data unchanged.
        var selectedObjectCount = anArg.GetSelectedItems().Cast<object>().Count();
        if (selectedObjectCount == 1)
        {
            anArg.SetDragData(anArg.GetSelectedItems().Cast<object>().First());
        }
        else if (selectedObjectCount > 1)
        {
            // More than 1 object is dragged. Create a list with all of them
            anArg.SetDragData(TypedListBuilder.ToTypedList(anArg.GetSelectedItems()));
        }
        // Copy and Move are both offered so the drop target can choose. None is used when there is
        // nothing to drag.
        anArg.SetEffect(anArg.GetDragData() != null ? System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move : System.Windows.DragDropEffects.None);
    }
    public void DropOn(System.Windows.DragEventArgs anArg)
    {
    }
}
