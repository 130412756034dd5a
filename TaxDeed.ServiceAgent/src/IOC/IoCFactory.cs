/*
 * Keeps one process-wide container, which is created the first time the type is used. The static
 * constructor calls the private constructor, which builds a UnityIOCContainer and runs
 * ConfigureContainer.Configure on it. Any exception there fails type initialization, and every
 * later use of IoCFactory then throws TypeInitializationException.
 */
namespace TaxDeed.ServiceAgent.IOC
{
    /// <summary>
    /// Singleton container for dependency injection.  
    /// </summary>
    public class IoCFactory
    {
        private static readonly IoCFactory instance;

        private readonly IIOCContainer _CurrentContainer;







        public static IoCFactory Instance
        {
            get
            {
                return instance;
            }
        }

        public IIOCContainer CurrentContainer
        {
            get
            {
                return this._CurrentContainer;
            }
        }



        /// <summary>
        /// The runtime runs this static constructor once, before the first access to Instance.
        /// </summary>
        static IoCFactory()
        {
            instance = new IoCFactory();
        }


        private IoCFactory()
        {
            this._CurrentContainer = new UnityIOCContainer();

            ConfigureContainer.Configure(this._CurrentContainer);
        }
    }
}
