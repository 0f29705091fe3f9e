<%@ WebHandler Language="C#" Class="ServiceDesk.Api.Upload" %>
