<%@ WebHandler Language="C#" Class="Gallery.Gallery._uploadVideo" %>
