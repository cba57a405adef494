using System.Collections;

/// <summary>
/// What a list or tree that supports dragging hands its drag handler (FolderDragDropHandler): the drag
/// starts from the source's selection, and the items dropped come with the drop's event.
/// </summary>
internal interface IDragController
{
    void StartDrag(IDragSource anArg);

    void DropOn(System.Windows.DragEventArgs anArg);
}

/// <summary>The control a drag starts from: its selected items, the data it drags and the effects it offers.</summary>
internal interface IDragSource
{
    IEnumerable GetSelectedItems();

    object GetDragData();

    void SetDragData(object data);

    void SetEffect(System.Windows.DragDropEffects effects);
}
