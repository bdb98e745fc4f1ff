namespace Android.JU
{
    /// <summary>
    /// Lets an adapter hand out a managed object where a Java.Lang.Object is expected.
    /// </summary>
    public class JavaObjectWrapper<T> : Java.Lang.Object
    {
        public T Obj { get; set; }
    }
}
