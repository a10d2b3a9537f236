using System.Data.SqlClient;
