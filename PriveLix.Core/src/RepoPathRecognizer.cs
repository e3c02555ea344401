/*
 * Derives a repository base URL from a solution's trunk URL. When the path ends in the solution
 * name followed by trunk, both segments are dropped, and the remainder is passed to
 * URL.MakeCanonicalUrl. Every other shape returns null, and a malformed url throws from the Uri
 * constructor.
 */
using System;
using System.Windows.Forms;

using PriveLix.Utils;

namespace PriveLix.Core
{
    public class RepoPathRecognizer
    {
        public static string RecognizeRepoBaseURL( string url, string solutionName )
        {
            System.Uri uri = new System.Uri( url );
            string[] segments = uri.Segments;
            int lenght = segments.Length;
            // A single root segment cannot hold both the name and trunk.
            if ( lenght >= 2 )
            {
                // Get last and one segments
                string lastSegment = segments[lenght - 1].TrimEnd( new char[] { '/' } );

                // These are exact, case-sensitive matches against segments with their trailing
                // slash trimmed. For example, segments '/', 'repos/', 'App/', 'trunk/' with
                // solutionName 'App' keep the scheme and authority plus '/repos/'.
                if ( lastSegment == "trunk" )
                {
                    string oneSegment = segments[lenght - 2].TrimEnd( new char[] { '/' } );
                    if ( oneSegment == solutionName )
                    {
                        System.Text.StringBuilder newURI = new System.Text.StringBuilder( uri.GetLeftPart( System.UriPartial.Authority ) );
                        for ( int i = 0; i < lenght - 2; i++ )
                        {
                            newURI.Append( segments[i] );
                        }

                        return URL.MakeCanonicalUrl( newURI.ToString() );
                    }
                }
            }

            return null;
        }
    }
}
