using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace AdminMonitor.MainPages.QueryEditor { 
    /// <summary> Класс - анализатор SQL строки, для работы со текстом запросов </summary>
    class SQLParser
    {

        /// <summary> Используется в передача параметров между SQL запросами </summary>
        public void sqlMergeParameters( ObservableCollection<EditorQueryParam> baseParams, List<string> newParams)
        {

            if (baseParams == null) { return; }
            if (newParams == null) { return; }

            foreach (string sql in newParams)
            {

                bool bFind = false;

                foreach (var p in baseParams)
                {
                    // Duplicates inside newParams itself are added only once, because each added
                    // name is found on the next pass.
                    if (sql.ToUpper() == p.ParamName.ToUpper()) { bFind = true; }
                }

                if (!bFind)
                {
                    baseParams.Add(new EditorQueryParam(sql, "varchar", "in"));
                }
            }
        }


        /// <summary> Выявляет список переменных в SQL запросе </summary>
        public List<string> sqlScanParametersList(string sqlCode)
        {

            string sFilterText = sqlRemoveComments(sqlCode);

            // Colons inside string literals also match, so ':x' in quotes counts as a parameter.
            Regex regex = new Regex(@":(\w+)", RegexOptions.IgnoreCase);
            Match m = regex.Match(sFilterText);
            List<string> result = new List<string>();
            while (m.Success)
            {
                for (int i = 1; i < m.Groups.Count; i++)
                {
                    Group g = m.Groups[i];
                    if (!result.Contains(g.ToString()))
                    {
                        result.Add(g.ToString());
                    };

                }
                m = m.NextMatch();
            }

            return result;
        }


        /// <summary> Удаляет комменатрии из SQL строки</summary>
        private string sqlRemoveComments(string sqlScript)
        {
            string sResultSQL = sqlScript;



            while (sResultSQL.IndexOf("/*") > -1)
            {
                int n1 = sResultSQL.IndexOf("/*");
                int n2 = sResultSQL.IndexOf("*/", n1 + 2);

                if (n2 == -1) { n2 = sResultSQL.Length - 2; } // То есть коментарии не закрыты, они идут до конца строки.

                string s1 = sResultSQL.Substring(0, n1);
                string s2 = sResultSQL.Substring(n2 + 2);

                sResultSQL = s1 + s2;
            }

            // Lines are joined back with '\n', so a line's last word stays apart from the next
            // line's first. A "--" inside a string literal also cuts off the rest of the line.
            string[] lines = sResultSQL.Split('\n');
            sResultSQL = "";

            foreach (string item in lines)
            {
                int n = item.IndexOf("--");
                if (n == -1)
                {
                    sResultSQL = sResultSQL + item + "\n";
                } else
                {
                    sResultSQL = sResultSQL + item.Substring(0, n) + "\n";
                }
            }


            return sResultSQL;
        }
    }
}
