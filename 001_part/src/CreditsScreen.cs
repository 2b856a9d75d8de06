/// <summary>
/// Dialog screen built from a fixed credits title, message and caption, all passed to the
/// ErrorState constructor.
/// </summary>
public sealed class CreditsScreen : ErrorState {
    public static readonly string Title = StringLookup.Get(-245418802);
    public static readonly string Message = StringLookup.Get(-245418768);

    public CreditsScreen() : base(Title, Message, StringLookup.Get(-245418786)) {
    }
}
