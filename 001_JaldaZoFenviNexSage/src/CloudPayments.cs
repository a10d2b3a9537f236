using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Text;
