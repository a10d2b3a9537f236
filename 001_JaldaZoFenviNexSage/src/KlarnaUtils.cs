using System.Net.Http.Headers;
