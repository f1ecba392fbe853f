namespace JohnPorkMod.Modules
{
    /// <summary>A model renderer, by its ChildLocator name.</summary>
    public class CustomRendererInfo
    {
        public string childName;
    }
}
