namespace Lormevex.Management.Manager.Common
{
    using Ninject;

    /// <summary>
    /// Holds the Ninject kernel the program creates at start; modules and windows resolve their
    /// services from it.
    /// </summary>
    public static class IoC
    {
        public static IKernel Default { get; set; }
    }
}
