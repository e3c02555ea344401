/*
 * Bundles a repository root and a URL into one value-compared record.
 */
namespace PriveLix.Subversion
{
	public record SvnPathUrls(RepositoryRootInfo RepoRoot, string Url);
}
