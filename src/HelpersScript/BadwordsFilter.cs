/*
 * Replaces every listed word in a string with "<3", ignoring case. Start joins BadWordsList into
 * one shared static regex, so FilterWords only works after some instance's Start has run.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Linq;

namespace HelpersScript
{
    public class BadwordsFilter : MonoBehaviour 
    {
        public List<string> BadWordsList = new List<string>();
        public static string BadWords = "|";

        private static Regex wordFilter;
        
        // Use this for initialization
        void Start()
        {
            wordFilter = new Regex(string.Join("|", BadWordsList.ToArray()), RegexOptions.IgnoreCase);
        }
        
        public static string FilterWords(string inputWords)
        {
            
            return wordFilter.Replace(inputWords, "<3");
        }
    }
}
