/// <summary>
/// The page's input: while it is off only objects with Page.AcquireInputEvents components get Touched
/// </summary>
public static class PageInput
{
    public class EnablePageInput : GEvents.ActionEvent<EnablePageInput>
    {
        public bool Enable = true;
    }
}
