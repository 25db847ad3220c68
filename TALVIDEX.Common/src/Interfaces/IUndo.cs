namespace TALVIDEX.Common.Interfaces
{
    /// <summary>
    /// Keeps copies of an object's earlier states: AddUndo saves the current state, RemoveUndo drops
    /// the latest saved state, Undo goes back to it.
    /// </summary>
    public interface IUndo
    {
        void AddUndo();
        void RemoveUndo();
        void Undo();
    }
}
