/*
 * Keeps a most-recently-used list of working-copy URLs in a user property bag under one variable.
 * Entries are stored with the repository base stripped and are joined to repoURL again when read.
 * Add moves an entry to the front, removes its earlier copy and trims the list. Remove clears the
 * variable once the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    class WcURLStorage
    {
        private const string PROP_NAME = "WcURLStorage";
        /// <summary>
        /// Cap on stored entries; anything past this count is dropped from the end, which is the
        /// oldest.
        /// </summary>
        private const int MAX_SIZE = 50;

        public static string[] Get(IUserPropertyBag propertyBag, string repoURL)
        {
            // The stored variable is cast straight to a string array, so any other stored type
            // throws here.
            var urls = (string[])propertyBag.GetVariable(PROP_NAME);
            if (urls == null)
                return new string[0];

            List<string> result = new List<string>(urls.Length);
            foreach (var item in urls)
                result.Add(URL.Combine(repoURL, item));

            return result.ToArray();
        }

        public static void Add(IUserPropertyBag propertyBag, string repoURL, string url)
        {
            // Strips the base the same way Remove does, so stored entries, duplicate checks and
            // removals all use one relative form.
            url = URL.StripBasePath(url, repoURL);
            List<string> urls;
            var item = propertyBag.GetVariable(PROP_NAME);
            if (item == null)
                urls = new List<string>();
            else
                urls = new List<string>((string[])item);

            // Move the last entered URL at begining of list
            int indexOfURL = urls.IndexOf(url);
            if (indexOfURL != -1)
                urls.RemoveAt(indexOfURL);

            urls.Insert(0, url);

            // Example: inserting into a full list of 50 gives 51 entries, and RemoveRange(50, 1)
            // drops the last one.
            if (urls.Count > MAX_SIZE)
                urls.RemoveRange(MAX_SIZE, urls.Count - MAX_SIZE);

            propertyBag.SetVariable(PROP_NAME, urls.ToArray());
        }

        public static void Remove(IUserPropertyBag propertyBag, string repoURL, string url)
        {
            url = URL.StripBasePath(url, repoURL);
            List<string> urls;
            var item = propertyBag.GetVariable(PROP_NAME);
            if (item == null)
                return;

            urls = new List<string>((string[])item);

            // Remove entered url
            urls.Remove(url);

            // Storing null instead of an empty array sends Get down its null branch, which returns
            // an empty array.
            if (urls.Count == 0)
            {
                propertyBag.SetVariable(PROP_NAME, null);
            }
            else
            {
                propertyBag.SetVariable(PROP_NAME, urls.ToArray());
            }
        }
    }
}
