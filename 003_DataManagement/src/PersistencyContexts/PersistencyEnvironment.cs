/*
 * Builds and holds saving contexts keyed by environment id: Create registers one local and one
 * remote, and more can be added later. A remote environment gets one PostgreContext, which both
 * its DatabaseRepositories and its RemoteSavingContext use. An id that is already registered is
 * ignored, so the first context for that id stays.
 */
using System.Collections.Generic;

namespace DataManagement.PersistencyContexts
{
    /// <summary>
    /// Set of all available saving contexts, local and remotes.
    /// It does not include the null context.
    /// </summary>
    internal class PersistencyEnvironment
    {
        private readonly Dictionary<string, ISavingContext> savingContexts = null;

        private PersistencyEnvironment()
        {
            this.savingContexts = new Dictionary<string, ISavingContext>();
        }

        internal static PersistencyEnvironment Create(LocalEnvironment localEnvironment, RemoteEnvironment remoteEnvironment)
        {
            PersistencyEnvironment result = new PersistencyEnvironment();
            result.AddSavingContext(localEnvironment);
            result.AddSavingContext(remoteEnvironment);

            return result;
        }

        internal void AddSavingContext(RemoteEnvironment newEnvironment)
        {
            // Returns before building any database objects for an id already present.
            if (savingContexts.ContainsKey(newEnvironment.EnvironmentId))
            {
                return;
            }

            PostgreContext postgreContext = new PostgreContext(newEnvironment);
            DatabaseRepositories repositories = new DatabaseRepositories(postgreContext);
            RemoteSavingContext context = new RemoteSavingContext(postgreContext, repositories);
            this.savingContexts.Add(newEnvironment.EnvironmentId, context);
        }

        internal void AddSavingContext(LocalEnvironment newEnvironment)
        {
            if (savingContexts.ContainsKey(newEnvironment.EnvironmentId))
            {
                return;
            }

            this.savingContexts.Add(newEnvironment.EnvironmentId, new LocalSavingContext(newEnvironment));
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id never registered.
        /// </summary>
        internal ISavingContext GetContext(string contextIdentifier)
        {
            return this.savingContexts[contextIdentifier];
        }

        /// <summary>
        /// Only for ids of remote environments; a local context is not a RemoteSavingContext, so
        /// the cast yields null and reading Repositories throws.
        /// </summary>
        internal DatabaseRepositories GetRepositories(string contextIdentifier)
        {
            return (this.savingContexts[contextIdentifier] as RemoteSavingContext).Repositories;
        }
    }
}
