/*
 * Plain holder of Atype, An1, Acod and Adesc, with no behaviour.
 */
using System;

namespace MELRIREL.ENTITE
{
    public class Article
    {
        public string Atype { get; set; }
        public Double An1 { get; set; }
        public string Acod { get; set; }
        public string Adesc { get; set; }
    }
}
