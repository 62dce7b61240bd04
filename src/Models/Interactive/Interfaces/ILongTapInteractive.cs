namespace Assets.Scripts.Models.Interactive.Interfaces
{
    /// <summary>
    /// Something with a second action on a long tap.
    /// </summary>
    public interface ILongTapInteractive
    {
        void ByLongTapUse();
    }
}
