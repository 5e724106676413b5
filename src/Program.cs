/*
 * Builds and runs the web host. It registers controllers with camelCase JSON that writes enums as
 * names, certificate authentication and Swagger. After building, it hands the app configuration to
 * Configuration.init and maps StatutChantier for Npgsql, before any request can open a connection.
 * Middleware then runs in order: authentication, HTTPS redirection, authorization, controllers.
 */
using Frigg.Configuration;
using Frigg.Model;
using Npgsql;

internal class Program
{
    static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddControllers();
        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddSwaggerGen();


        builder.Services.AddControllers()
            .AddJsonOptions(options =>
            {
                options.JsonSerializerOptions.PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase;
                // Enum values are sent and read as camelCase names, so RoleUser.OPERATEUR appears
                // as "operateur".
                options.JsonSerializerOptions.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter(System.Text.Json.JsonNamingPolicy.CamelCase));
            });


        builder.Services.AddAuthentication("Certificate")
    .AddCertificate(); 

        var app = builder.Build();
        // app.Configuration only exists after Build, so this call has to come after it and before
        // Run.
        Configuration.init(app.Configuration);
        // The worksite status is bound as the enum itself (BDDCommunication.getTypeStatutByName),
        // and the code opens plain connections, so the global mapper is the one they use.
        NpgsqlConnection.GlobalTypeMapper.MapEnum<StatutChantier>();
        if (app.Environment.IsDevelopment())
        {
            // Swagger and its UI are served only in the Development environment.
            app.UseSwagger();
            app.UseSwaggerUI();
           
        }

        // Authentication runs before authorization, so the caller's identity is known when
        // authorization checks it.
        app.UseAuthentication();
        app.UseHttpsRedirection();

        app.UseAuthorization();

        app.MapControllers();
        app.Run();
    }
}
