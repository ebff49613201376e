// Stand-in for the ChronusENG platform's client definition and project id.
using System.Text.RegularExpressions;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG
{
    /// <summary>
    /// The definition of the engineering clients.
    /// </summary>
    public static class ClientDefinition
    {
        /// <summary>
        /// The folder under the local application data that the clients keep their data in.
        /// </summary>
        public const string ClientDataFolderName = "Welbetor";
    }

    /// <summary>
    /// The id of an AD project, such as P01, compared by its value.
    /// </summary>
    public sealed class ProjectId
    {
        private static readonly Regex IdRegex = new Regex(@"^P[0-9]{2}$");

        private readonly string id;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">The id, such as P01</param>
        /// <exception cref="System.ArgumentOutOfRangeException">The id is not of the P[0-9]{2} form.</exception>
        public ProjectId(string id)
        {
            ArgumentChecker.CheckValue(IsValid(id), nameof(id));
            this.id = id;
        }

        /// <summary>
        /// Tells whether the text is a project id of the P[0-9]{2} form.
        /// </summary>
        /// <param name="id">The text</param>
        /// <returns>true when it is</returns>
        public static bool IsValid(string id)
        {
            return id != null && IdRegex.IsMatch(id);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ProjectId;
            return other != null && this.id == other.id;
        }

        public override int GetHashCode()
        {
            return this.id.GetHashCode();
        }

        public override string ToString()
        {
            return this.id;
        }
    }
}
