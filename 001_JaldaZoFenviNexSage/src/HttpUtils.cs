using Newtonsoft.Json;
